/*
 * Content type "Cpf". Verify strips '.' and '-', requires 11 characters, then recomputes two
 * mod-11 check digits from the first nine and compares them with the last two.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class CpfType : IContentType
    {
        public string Type
        {
            get { return "Cpf"; }
        }

        public bool Verify(string value)
        {
            int[] multiplicador1 = new int[9] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = new int[10] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            string tempCpf;
            string digito;
            int soma;
            int resto;

            value = value.Trim();
            // Slashes are not removed here, unlike CnpjType. Other non-digits in the first nine
            // places make int.Parse throw FormatException.
            value = value.Replace(".", "").Replace("-", "");

            if (value.Length != 11)
                return false;

            tempCpf = value.Substring(0, 9);
            soma = 0;

            for (int index = 0; index < 9; index++)
                soma += int.Parse(tempCpf[index].ToString()) * multiplicador1[index];

            resto = soma % 11;
            // Example 11144477735: the weighted sum is 162, 162 % 11 = 8, so the first digit is 11
            // - 8 = 3.
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = resto.ToString();

            tempCpf += digito;
            soma = 0;
            for (int index = 0; index < 10; index++)
                soma += int.Parse(tempCpf[index].ToString()) * multiplicador2[index];

            resto = soma % 11;
            // The second pass adds the 3 with weight 2: the sum is 204, the remainder 6 and the
            // digit 5, so "35" matches.
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito += resto.ToString();

            return value.EndsWith(digito);
        }
    }
}
