/*
 * Wraps the web API's activity endpoints. Every method builds a new Client for WSProperties.UrlApi
 * and sends one request with WSProperties.Token, and request bodies are serialized with
 * JavaScriptSerializer. Several updates send a small anonymous object with the entity and activity
 * ids instead of the whole activity. Reads return lists of activities deserialized from the
 * response, and most writes return the raw response string.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using MelleRex.Persistence;
using BrireRex.WebService;
using MelleRex.Models.ZFlow;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Attachment = MelleRex.Models.ZFlow.Attachment;

namespace MelleRex.WebService
{
    public class Activity
    {
        /// <summary>
        /// Sends the whole activity object, with all its public properties, as the PUT body.
        /// </summary>
        internal string ActivityCreate(Models.ZFlow.Activity activity)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.ActivityCreate, WSProperties.Token, null, new JavaScriptSerializer().Serialize(activity));
        }

        internal string UpdateActivityUrl(Models.ZFlow.Activity activity)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.UpdateActivityUrl, WSProperties.Token, null, new JavaScriptSerializer().Serialize(activity));
        }

        internal string UpdateActivityCaseUrl(Models.ZFlow.Activity activity)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.UpdateActivityCaseUrl, WSProperties.Token, null, new JavaScriptSerializer().Serialize(activity));
        }

        /// <summary>
        /// Sets one named field: the body carries entityId, activityId and the name/value pair, so
        /// the activity's other properties are not sent.
        /// </summary>
        internal string UpdateActivityFieldValue(Models.ZFlow.Activity activity, string name, string value)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.UpdateActivityFieldValue, WSProperties.Token, null, 
                new JavaScriptSerializer().Serialize(new
                {
                    entityId = activity.EntityId,
                    activityId = activity.Id, 
                    name = name, 
                    value = value
                }));
        }

        /// <summary>
        /// The caller supplies syncStatus, which is sent alongside the activity's SyncId.
        /// </summary>
        internal string UpdateActivitySync(Models.ZFlow.Activity activity, int syncStatus)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.UpdateActivitySync, WSProperties.Token, null, 
                new JavaScriptSerializer().Serialize(new
                {
                    entityId = activity.EntityId,
                    activityId = activity.Id, 
                    syncId = activity.SyncId,
                    syncStatus = syncStatus,
                }));
        }

        /// <summary>
        /// Link.AbsoluteUri throws if Link is null (NullReferenceException) or relative
        /// (InvalidOperationException), before any request is made.
        /// </summary>
        internal string UpdateAttachmentLink(Attachment attachemnt)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.UpdateAttachmentLink, WSProperties.Token, null, 
                new JavaScriptSerializer().Serialize(new
                {
                    entityId = attachemnt.EntityId,
                    activityId = attachemnt.ActivityId,
                    url = attachemnt.Link.AbsoluteUri
                }));
        }

        /// <summary>
        /// The only reader that uses Json.NET. JsonConvert.DeserializeObject returns null for an
        /// empty response body, so callers that read Count need a JSON array back.
        /// </summary>
        internal List<Models.ZFlow.Activity> ActivityToSync()
        {
            string response = new Client(WSProperties.UrlApi)._request("GET",
                WSProperties.ActivitiesToSync, WSProperties.Token, null, string.Empty);
            return JsonConvert.DeserializeObject<List<Models.ZFlow.Activity>>(response);
        }

        internal List<Models.ZFlow.Activity> ActivitiesToCreateDataJuri()
        {
            string response = new Client(WSProperties.UrlApi)._request("GET",
                WSProperties.ActivitiesToCreateDataJuri, WSProperties.Token, null, string.Empty);
            JavaScriptSerializer jsser = new JavaScriptSerializer();
            return jsser.Deserialize<List<Models.ZFlow.Activity>>(response);
        }

        /// <summary>
        /// A GET request that carries a JSON body with a fixed justificativa value; the response is
        /// read as a list of activities.
        /// </summary>
        internal List<Models.ZFlow.Activity> ActivityToCanceling()
        {
            string response = new Client(WSProperties.UrlApi)._request("GET",
                WSProperties.ActivitiesToCanceling, WSProperties.Token, null, 
                new JavaScriptSerializer().Serialize( new
                {
                    justificativa = "Wu shang hao"
                }));
            
            JavaScriptSerializer jsser = new JavaScriptSerializer();
            return jsser.Deserialize<List<Models.ZFlow.Activity>>(response);
        }
        
        /// <summary>
        /// Although it is an update, the response is parsed as a list of activities instead of
        /// being returned as a string.
        /// </summary>
        internal List<Models.ZFlow.Activity> ActivityCanceled(Models.ZFlow.Activity activity)
        {
            string response = new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.ActivityCanceled, WSProperties.Token, null,
                new JavaScriptSerializer().Serialize( new
                {
                    entityId = activity.EntityId,
                    activityId = activity.Id, 
                    typeId = activity.TypeId
                }));
            
            JavaScriptSerializer jsser = new JavaScriptSerializer();
            return jsser.Deserialize<List<Models.ZFlow.Activity>>(response);
        }

        /// <summary>
        /// Marks an activity done by sending only its entity id, id and TypeId.
        /// </summary>
        internal string ActivityDone(Models.ZFlow.Activity activity)
        {
            return new Client(WSProperties.UrlApi)._request("PUT",
                WSProperties.ActivityDone, WSProperties.Token, null, new JavaScriptSerializer().Serialize(new
                    {
                        entityId = activity.EntityId,
                        activityId = activity.Id,
                        typeId = activity.TypeId                        
                    }));
        }
    }
}
