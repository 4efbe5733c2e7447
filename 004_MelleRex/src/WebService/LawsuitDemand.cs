/*
 * Handles demands that belong to a lawsuit with the same sync calls used for lawsuits: fetch the
 * pending demands, send one back whole for the link update, or send its ids with a sync status.
 * Each request uses a fresh Client on WSProperties.UrlApi with the token from WSProperties.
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
    public class LawsuitDemand
    {
        internal List<MelleRex.Models.ZFlow.LawsuitDemand> LawsuitDemandsToSync()
        {
            Client client = new Client(WSProperties.UrlApi);
            string response = client._request("GET", WSProperties.LawsuitDemandsToSync, WSProperties.Token, contentType: null, body: string.Empty);
            // The response is read as a JSON array of demands, with property names mapped
            // case-insensitively by Newtonsoft's default.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MelleRex.Models.ZFlow.LawsuitDemand>>(response);
        }

        internal string UpdateUrl(MelleRex.Models.ZFlow.LawsuitDemand LawsuitDemand)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // The demand is nested under "obj", so the body has a single top-level key.
            string objToJson = json.Serialize(new 
            {
                obj = LawsuitDemand
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitDemandLink, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }

        internal string UpdateSync(MelleRex.Models.ZFlow.LawsuitDemand LawsuitDemand, int status)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // Unlike the lawsuit status body, this one also carries lawsuitId, which ties the
            // demand to its lawsuit. status is passed through as given.
            string objToJson = json.Serialize(new
            {
                entityId = LawsuitDemand.EntityId,
                clientId = LawsuitDemand.ClientId,
                fieldOfLawId = LawsuitDemand.FieldOfLawId,
                lawsuitId = LawsuitDemand.LawsuitId,
                id = LawsuitDemand.Id,
                syncId = LawsuitDemand.SyncId,
                status = status
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitDemandSync, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }
    }
}
