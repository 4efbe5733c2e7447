/*
 * Holds the gazette details for an AASP publication, with every date kept as a string, and renders
 * them as four "Name: value" lines joined by CRLF.
 */
using System.Linq;

namespace MelleRex.Models.AASP
{
    public class Jornal
    {
        public string NomeJornal { get; set; }
        public string DataTratamento { get; set; }
        /// <summary>
        /// Intimacao.GetParamAASP parses this as a date, and text that does not parse still yields
        /// output.
        /// </summary>
        public string DataDisponibilizacao_Publicacao { get; set; }
        public string TermoReferenciaData { get; set; }

        public string GetAllParam()
        {
            return string.Join("\r\n",
                "NomeJornal: " + NomeJornal,
                "DataTratamento: " + DataTratamento,
                "DataDisponibilizacao_Publicacao: " + DataDisponibilizacao_Publicacao,
                "TermoReferenciaData: " + TermoReferenciaData);
        }
    }
}
