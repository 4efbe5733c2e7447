/*
 * Sends JSON requests over HttpWebRequest to URLs built from a fixed server prefix plus a relative
 * uri. Callers use the public _request overloads, which dispatch on the method name to _get, _put
 * or _post. Failures come back as the exception message in place of a response body, so callers
 * get a string either way. The user argument is sent as a bearer token.
 */
using System;
using System.IO;
using System.Net;

namespace BrireRex.WebService
{
    public class Client
    {
        private string server;

        public Client(string server)
        {
            this.server = server;
        }

        /// <summary>
        /// Reads the whole body as UTF-8, then closes the reader, the stream and the response in
        /// that order; _put and _post both return through it.
        /// </summary>
        private string ReadResponse(WebResponse response)
        {
            Stream receiveStream = response.GetResponseStream();
            StreamReader readStream = new StreamReader(receiveStream, System.Text.Encoding.UTF8);
            string data = readStream.ReadToEnd();

            readStream.Close();
            receiveStream.Close();
            response.Close();

            return data;
        }

        /// <summary>
        /// Wraps the single data string in a one-element array so the string[] overload handles it,
        /// and turns exceptions into their message text.
        /// </summary>
        public string _request(string method, string uri, string user, string pass = null, string data = null, string file = null)
        {
            try
            {
                return this._request(method, uri, user, pass, new string[] { data }, file);
            }
            catch (Exception err)
            {
                return err.Message;
            }
        }

        // Form used by 004's WebService classes (contentType, body, executor): body is sent as the data.
        public string _request(string method, string uri, string user, object contentType, string body, object executor = null) => this._request(method, uri, user, null, body, null);

        /// <summary>
        /// Method names must match exactly in upper case; anything else, such as "get" or "DELETE",
        /// returns null without sending a request.
        /// </summary>
        public string _request(string method, string uri, string user, string pass = null, string[] data = null, string file = null)
        {
            try
            {
                switch (method)
                {
                    case "GET":
                        return this._get(uri, user, pass);
                    case "PUT":
                        return this._put(uri, user, pass, data);
                    case "POST":
                        return this._post(uri, user, pass, data, file);
                    default:
                        return null;
                }
            }
            catch (Exception err)
            {
                return err.Message;
            }
        }

        private string _get(string uri, string user, string pass)
        {

            var req = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}", this.server, uri));

            // A timeout of -1 is Timeout.Infinite, so the call waits indefinitely.
            req.Timeout = -1;
            req.KeepAlive = true;
            req.Method = "GET";
            req.ContentType = "application/json";
            req.Headers.Add("Authorization", string.Format("Bearer {0}", user));

            try
            {
                string retorno = string.Empty;

                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (Stream data_stream = response.GetResponseStream())
                    {

                        using (StreamReader reader = new StreamReader(data_stream, System.Text.Encoding.UTF8))
                        {
                            retorno = reader.ReadToEnd();
                        }
                    }
                }

                return retorno;
            }
            catch (WebException we)
            {
                throw we;
            }
        }

        private string _put(string uri, string user, string pass, string[] data)
        {
            var req = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}", this.server, uri));

            req.Timeout = -1;
            req.KeepAlive = true;
            req.Method = "PUT";
            req.ContentType = "application/json";
            req.Headers.Add("Authorization", string.Format("Bearer {0}", user));

            // Only data[0] is sent, and ContentLength is set before the request stream is opened
            // because HttpWebRequest does not allow it to change once writing starts.
            if (data != null)
            {
                var buffer = System.Text.Encoding.UTF8.GetBytes(data[0]);
                req.ContentLength = buffer.Length;
                req.GetRequestStream().Write(buffer, 0, buffer.Length);
            }

            try
            {
                return ReadResponse(req.GetResponse());
            }
            catch (WebException)
            {
                // The WebException is replaced with the text "Erro", so _request returns that
                // string and the status and reply are lost.
                throw new Exception("Erro");
            }
        }

        private string _post(string uri, string user, string pass, string[] data, string file = "")
        {

            var req = (HttpWebRequest)WebRequest.Create(string.Format("{0}{1}", this.server, uri));

            // _post leaves Timeout and KeepAlive at their defaults, unlike _get and _put.
            req.Method = "POST";
            req.ContentType = "application/json";
            req.Headers.Add("Authorization", string.Format("Bearer {0}", user));

            if (data != null)
            {
                var buffer = System.Text.Encoding.UTF8.GetBytes(data[0]);
                req.ContentLength = buffer.Length;
                req.GetRequestStream().Write(buffer, 0, buffer.Length);
            }
            
            try
            {
                return ReadResponse(req.GetResponse());
            }
            catch (WebException we)
            {
                throw we;
            }
        }

        /// <summary>
        /// Builds the header-and-value part of one multipart/form-data field, e.g. ("id", "7")
        /// gives the disposition line, a blank line, then 7; boundaries are not added.
        /// </summary>
        public static string FormItem(string name, string value)
        {
            return string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", name, value);
        }
    }
}
