/*
 * Content type "Cnpj". Verify strips separators, then recomputes two mod-11 check digits from the
 * first 12 of 14 digits and compares them with the last two.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class CnpjType : IContentType
    {
        public string Type
        {
            get { return "Cnpj"; }
        }

        public bool Verify(string value)
        {
            int[] multiplicador1 = new int[12] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = new int[13] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int resto;
            string digito;
            string tempCnpj;

            value = value.Trim();
            // Only '.', '-' and '/' are stripped. Any other non-digit left in the first 12 places
            // makes int.Parse throw FormatException.
            value = value.Replace(".", "").Replace("-", "").Replace("/", "");

            if (value.Length != 14)
                return false;

            tempCnpj = value.Substring(0, 12);

            resto = 0;
            for (int index = 0; index < 12; index++)
                resto += int.Parse(tempCnpj[index].ToString()) * multiplicador1[index];

            resto = (resto % 11);
            // Remainders 0 or 1 map to 0, others to 11 - r. For example, 11222333000181 sums to
            // 102, 102 % 11 = 3, giving digit 8.
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = resto.ToString();

            tempCnpj = tempCnpj + digito;

            resto = 0;
            for (int index = 0; index < 13; index++)
                resto += int.Parse(tempCnpj[index].ToString()) * multiplicador2[index];

            resto = (resto % 11);
            // The second pass includes the new digit: the sum is 120, the remainder 10 and the
            // digit 1, so "81" is expected at the end.
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = digito + resto.ToString();

            return value.EndsWith(digito);
        }
    }
}
