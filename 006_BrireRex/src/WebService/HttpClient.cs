/*
 * Wraps System.Net.Http.HttpClient with a fixed base address and a Basic Authorization header
 * shared by every later request. Authorize has to run before the verb methods for that header to
 * be sent. Each verb returns the response body on a success status and otherwise throws with the
 * body as the message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BrireRex.WebService
{
    class HttpClient
    {
        /// <summary>
        /// Fully qualified because this class's own name hides the library type.
        /// </summary>
        private System.Net.Http.HttpClient client;

        public HttpClient(string server)
        {
            this.SetUp(server);
        }

        private void SetUp(string url)
        {
            this.client = new System.Net.Http.HttpClient();
            this.client.BaseAddress = new Uri(url);
            this.client.DefaultRequestHeaders.Accept.Clear();
        }

        public void Authorize(string token)
        {
            // The token goes in unchanged, so it must already be the Base64 credential string.
            this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", token);
        }

        public void Authorize(string user, string pass)
        {
            // Encodes user:pass as UTF-8 and then Base64, e.g. "a" and "b" give "a:b" and then
            // "YTpi".
            this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.GetEncoding("UTF-8").GetBytes(user + ":" + pass)));
        }

        private async Task<string> Get(string endpoint)
        {
            var response = await this.client.GetAsync(endpoint);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                // On failure the message is the server's reply.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        private async Task<string> Put(string endpoint, string data)
        {
            // The body is sent as UTF-8 with content type application/json.
            var content = new StringContent(data, Encoding.UTF8, "application/json");
            var response = await this.client.PutAsync(endpoint, content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        private async Task<string> Post(string endpoint, string data)
        {
            var content = new StringContent(data, Encoding.UTF8, "application/json");
            var response = await this.client.PostAsync(endpoint, content);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        private async Task<string> Delete(string endpoint)
        {
            var response = await this.client.DeleteAsync(endpoint);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
