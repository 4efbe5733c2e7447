/*
 * Syncs lawsuit phases with the web API in the same way as demands: a GET for the phases waiting
 * for sync, a PUT of one phase wrapped under "obj" for the link update, and a PUT of its ids with
 * a status. A new Client is built for each call on WSProperties.UrlApi, carrying the WSProperties
 * token.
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
    public class LawsuitPhase
    {
        internal List<MelleRex.Models.ZFlow.LawsuitPhase> LawsuitPhasesToSync()
        {
            Client client = new Client(WSProperties.UrlApi);
            string response = client._request("GET", WSProperties.LawsuitPhasesToSync, WSProperties.Token, contentType: null, body: string.Empty);
            // The response is read as a JSON array of phases, and Newtonsoft matches property
            // names case-insensitively by default.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MelleRex.Models.ZFlow.LawsuitPhase>>(response);
        }

        internal string UpdateUrl(MelleRex.Models.ZFlow.LawsuitPhase lawsuitPhase)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // The whole phase goes under "obj", so the server receives every field of the model,
            // not only the link.
            string objToJson = json.Serialize(new
            {
                obj = lawsuitPhase
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitPhaseLink, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }

        internal string UpdateSync(MelleRex.Models.ZFlow.LawsuitPhase lawsuitPhase, int status)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // The body pairs the phase id with its parent lawsuitId and the shared entity, client
            // and field-of-law ids, for example {"lawsuitId":7,"id":9,...,"status":2}.
            string objToJson = json.Serialize(new
            {
                entityId = lawsuitPhase.EntityId,
                clientId = lawsuitPhase.ClientId,
                fieldOfLawId = lawsuitPhase.FieldOfLawId,
                lawsuitId = lawsuitPhase.LawsuitId,
                id = lawsuitPhase.Id,
                syncId = lawsuitPhase.SyncId,
                status = status
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitPhaseSync, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }
    }
}
