/*
 * Syncs progress entries of lawsuit phases with the web API: it fetches entries waiting for sync,
 * sends one back whole for the link update, and reports a sync status with the entry's ids. Each
 * call makes its own Client on WSProperties.UrlApi and sends the WSProperties token.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.Json;
using System.Web.Script.Serialization;
using MelleRex.Models.ZFlow;
using MelleRex.Persistence;
using BrireRex.WebService;

namespace MelleRex.WebService
{
    public class LawsuitPhaseProgress
    {
        internal List<MelleRex.Models.ZFlow.LawsuitPhaseProgress> LawsuitPhaseProgressToSync()
        {
            Client client = new Client(WSProperties.UrlApi);
            string response = client._request("GET", WSProperties.LawsuitPhaseProgressToSync, WSProperties.Token, contentType: null, body: string.Empty);
            // The response is read as a JSON array of progress entries, with property names mapped
            // case-insensitively by Newtonsoft's default.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MelleRex.Models.ZFlow.LawsuitPhaseProgress>>(response);
        }

        internal string UpdateUrl(MelleRex.Models.ZFlow.LawsuitPhaseProgress LawsuitPhaseProgress)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // The entry is nested under "obj", so every field of the model is sent, not only the
            // link.
            string objToJson = json.Serialize(new
            {
                obj = LawsuitPhaseProgress
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitPhaseProgressLink, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }

        internal string UpdateSync(MelleRex.Models.ZFlow.LawsuitPhaseProgress LawsuitPhaseProgress, int status)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // This body names the whole chain, lawsuitId and lawsuitPhaseId above the entry's own
            // id, with status last. That makes it the status body with the most ids of the four
            // sync types.
            string objToJson = json.Serialize(new
            {
                entityId = LawsuitPhaseProgress.EntityId,
                clientId = LawsuitPhaseProgress.ClientId,
                fieldOfLawId = LawsuitPhaseProgress.FieldOfLawId,
                lawsuitId = LawsuitPhaseProgress.LawsuitId,
                lawsuitPhaseId = LawsuitPhaseProgress.LawsuitPhaseId,
                id = LawsuitPhaseProgress.Id,
                syncId = LawsuitPhaseProgress.SyncId,
                status = status
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitPhaseProgressSync, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }
    }
}
