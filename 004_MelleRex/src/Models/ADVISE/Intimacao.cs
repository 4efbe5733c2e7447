/*
 * Holds one ADVISE publication whose fields are all strings, and looks up any of them by name with
 * the same reflection walk used by the AASP model.
 */
using System;

namespace MelleRex.Models.ADVISE
{
    public class Intimacao
    {
        public String Diario { get; set; }
        public String Processo { get; set; }
        public String PublicacaoEm { get; set; }
        public String Comarca { get; set; }
        public String Vara { get; set; }
        public String DisponibilizacaoEm { get; set; }
        public String PalavraChave { get; set; }
        public String Caderno { get; set; }
        public String Contratante { get; set; }
        public String Usuario { get; set; }
        public String Edicao { get; set; }
        public string PaginaInicial { get; set; }
        public string PaginaFinal { get; set; }
        public string Despacho { get; set; }
        public string Conteudo { get; set; }
        /// <summary>
        /// A plain name such as "Comarca" returns that value, or "" when it is null. A name with no
        /// matching property throws, because GetProperty returns null.
        /// </summary>
        public string GetParamValue(string paramName)
        {
            object obj = this;
            string[] segments = paramName.Split('.');
            if (segments.Length == 1)
            {
                object result = obj.GetType().GetProperty(paramName).GetValue(obj); ;
                return result == null ? "" : result.ToString();
            }

            // Each property here is a string, so a second segment is looked up on String itself:
            // "Processo.Length" returns the length as text. An unknown segment stops the walk and
            // returns the string reached so far.
            foreach (string paramN in segments)
            {
                if (obj == null)
                    break;
                var type = obj.GetType();
                var prop = type.GetProperty(paramN);
                if (prop == null)
                    break;
                obj = prop.GetValue(obj, null);
            }
            return obj == null ? "" : obj.ToString();
        }
    }
}
