/*
 * Pulls lawsuit records waiting for sync from the web API and reports back to it, either sending a
 * record whole for the link update or sending a sync status keyed by the record's ids. Every call
 * builds a new Client on WSProperties.UrlApi and passes the token from WSProperties.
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
    public class Lawsuit
    {
        internal List<MelleRex.Models.ZFlow.Lawsuit> LawsuitsToSync()
        {
            Client client = new Client(WSProperties.UrlApi);
            string response = client._request("GET", WSProperties.LawsuitsToSync, WSProperties.Token, contentType: null, body: string.Empty);
            // The response text is read as a JSON array of lawsuits, and by default Newtonsoft
            // maps property names to the model case-insensitively.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MelleRex.Models.ZFlow.Lawsuit>>(response);
        }

        internal string UpdateUrl(MelleRex.Models.ZFlow.Lawsuit lawsuit)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // The whole lawsuit is wrapped under one key, giving a body like {"obj":{...}}.
            string objToJson = json.Serialize(new
            {
                obj = lawsuit
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitLink, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }

        internal string UpdateSync(MelleRex.Models.ZFlow.Lawsuit lawsuit, int status)
        {
            JavaScriptSerializer json = new JavaScriptSerializer();
            // Only the identifying fields go with the status, for example
            // {"entityId":1,"clientId":2,"fieldOfLawId":3,"id":4,"syncId":5,"status":1}, with
            // names in the case written here.
            string objToJson = json.Serialize(new
            {
                entityId = lawsuit.EntityId,
                clientId = lawsuit.ClientId,
                fieldOfLawId = lawsuit.FieldOfLawId,
                id = lawsuit.Id,
                syncId = lawsuit.SyncId,
                status = status
            });

            Client client = new Client(WSProperties.UrlApi);

            return client._request("PUT", WSProperties.UpdateLawsuitSync, WSProperties.Token, contentType: null, body: objToJson, executor: null);
        }
    }
}
