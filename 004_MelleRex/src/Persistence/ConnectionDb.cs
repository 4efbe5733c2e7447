/*
 * Holds fixed connection settings as static members: endpoints and app credentials for an Exchange
 * Web Services mail client, a host plus page paths for a web case system, and a site address with
 * a login for a document site. The getters return literals, so changing a value means editing this
 * code.
 */
namespace MelleRex.Persistence
{
    internal class TorvoVikOutlook
    {
        internal static string AppClientId { get { return "<APP_CLIENT_ID>"; } }
        internal static string ApiKey { get { return "<API_KEY>"; } }
        internal static string AppTenentId { get { return "<APP_TENANT_ID>"; } }
        internal static string ScopeUrl { get { return "https://outlook.office365.com/.default"; } }
        internal static string ExchangeServiceUrl { get { return "https://outlook.office365.com/EWS/.asmx"; } }
    }

    internal class DataJuri
    {
        internal static string Host = "https://dj11.datajuri.com.br/";
        /// <summary>
        /// This page path ends in "id=", so callers append a record id after Host plus this path.
        /// </summary>
        internal static string Comment { get { return "VNota.jw?id="; } }
        internal static string Activity = "VCompromisso.jw?id=";
    }

    public class GalvaVioSharePoint
    {
        internal static string SiteUrl { get { return "https://lawfirm.example"; } }
        internal static string ConsultaUrl { get { return "https://lawfirm.example/sites/Consultas"; } }

        internal static string UserName { get { return "robot@lawfirm.example"; } }
        internal static string Password { get { return "<PASSWORD>"; } }
    }
}
