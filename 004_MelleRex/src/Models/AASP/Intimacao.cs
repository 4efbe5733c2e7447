/*
 * Holds one AASP publication and its Jornal, and renders them as text in three ways: a property
 * read by name or dotted path, a CRLF list of every field, and a single line joined by " - ". Both
 * text builders read Jornal and call Replace on Titulo, Cabecalho and TextoPublicacao, so these
 * must be set before either is called; Rodape alone turns null into an empty string.
 */
using System;
using System.Linq;

namespace MelleRex.Models.AASP
{
    public class Intimacao
    {
        /// <summary>
        /// Starts empty, so Rodape is never null even if it is never assigned.
        /// </summary>
        private string rodape = string.Empty;
        public Jornal Jornal { get; set; }

        public string Titulo { get; set; }
        public string TextoPublicacao { get; set; }
        public int NumeroPublicacao { get; set; }
        public int NumeroArquivo { get; set; }
        public string Cabecalho { get; set; }
        /// <summary>
        /// A null assignment is stored as "", so the Replace calls on Rodape in both builders
        /// cannot fail on it.
        /// </summary>
        public string Rodape { get => rodape; set => rodape = value == null ? string.Empty : value; }

        public long CodigoRelacionamento { get; set; }
        public string NumeroUnicoProcesso { get; set; }

        /// <summary>
        /// A plain name is read straight off this object, and a name that matches no property
        /// throws because GetProperty then returns null. A dotted path such as "Jornal.NomeJornal"
        /// takes one property per segment. It stops at a null value or an unknown segment and
        /// returns the text of the last object reached, or "" for null.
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

        public string GetAllParam()
        {
            // Jornal's four lines come first. In each free-text field, CR and LF become spaces and
            // then a single pass turns double spaces into one: "a\r\nb" becomes "a  b", then "a
            // b".
            return string.Join("\r\n",
                Jornal.GetAllParam(),
                "Titulo: " + Titulo.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                "TextoPublicacao: " + TextoPublicacao.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                $"{nameof(NumeroPublicacao)}: {NumeroPublicacao}",
                $"{nameof(NumeroArquivo)}: {NumeroArquivo}",
                "Cabecalho: " + Cabecalho.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                "Rodape: " + Rodape.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
             $"{nameof(CodigoRelacionamento)}: {CodigoRelacionamento}",
                "NumeroUnicoProcesso: " + NumeroUnicoProcesso);
        }

        public string GetParamAASP()
        {
            // TryParse uses the current culture. If the text does not parse, data keeps
            // DateTime.MinValue, and that value is formatted without an error.
            DateTime.TryParse(Jornal.DataDisponibilizacao_Publicacao, out DateTime data);
            // The long form is kept apart, so the gazette's own date stays as it was for the next call.
            string dataTexto = data.ToString("D", new System.Globalization.CultureInfo("pt-BR"));
            // The fields come in a different order from GetAllParam, and the gazette's raw date is
            // replaced by the long pt-BR text.
            return string.Join(" - ",
                Jornal.NomeJornal,
                Jornal.TermoReferenciaData,
                dataTexto,
                $"{nameof(NumeroArquivo)}: {NumeroArquivo}",
                 $"{nameof(NumeroPublicacao)}: {NumeroPublicacao}",
                "Titulo: " + Titulo.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                "Cabecalho: " + Cabecalho.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                "TextoPublicacao: " + TextoPublicacao.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "),
                "Rodape: " + Rodape.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " "));
        }
    }
}
