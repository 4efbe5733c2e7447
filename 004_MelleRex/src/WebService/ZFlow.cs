/*
 * Asks the web API whether a responsible person is available by POSTing a JSON body to the
 * CheckResponsibleAvailability endpoint, using this class's own token instead of
 * WSProperties.Token.
 */
using System.Web.Script.Serialization;
using MelleRex.Persistence;
using BrireRex.WebService;

namespace MelleRex.WebService
{
    public class ZFlow
    {
        private string token = "YOUR_API_TOKEN";

        internal dynamic CheckResponsibleAvailability(string name, string email)
        {
            dynamic requestBody = new
            {
                name = name
            };
            string json = new JavaScriptSerializer().Serialize(requestBody);
            
            return new Client(WSProperties.UrlApi)._request("POST",
                WSProperties.CheckResponsibleAvailability, token, null, json);
        }
    }
}
