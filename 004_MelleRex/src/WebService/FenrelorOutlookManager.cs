using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Microsoft.Identity.Client;

namespace MelleRex.WebService
{
    class FenrelorOutlookManager
    {
        public string UserName;
        public string AppClientId;
        public string ApiKey;
        public string AppTenentId;
        public string ScopeUrl;
        public string ExchangeServiceUrl;

        /// <summary>
        /// When no scope or EWS endpoint is passed, the Exchange Online defaults are used.
        /// </summary>
        public FenrelorOutlookManager(string userName, string appClientId, string apiKey, string appTenentId, string scopeUrl = null, string exchangeServiceUrl = null)
        {
            this.UserName = userName;
            this.AppClientId = appClientId;
            this.ApiKey = apiKey;
            this.AppTenentId = appTenentId;
            this.ScopeUrl = scopeUrl == null ? "https://outlook.office365.com/.default" : scopeUrl;
            this.ExchangeServiceUrl = exchangeServiceUrl == null ? "https://outlook.office365.com/EWS/Exchange.asmx" : exchangeServiceUrl;
        }

        public void LoadUnreadInboxMessages()
        {
            var service = this.makeConnectionApiKey().Result;

            SearchFilter searchFilter = new SearchFilter.IsEqualTo(EmailMessageSchema.IsRead, false);
            ItemView view = new ItemView(100);

            view.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);


            FindItemsResults<Item> findResults = service.FindItems(WellKnownFolderName.Inbox, searchFilter, view);

            foreach (EmailMessage item in findResults)
            {
                item.Load(new Microsoft.Exchange.WebServices.Data.PropertySet(ItemSchema.Id));
            }

        }

        /// <summary>
        /// The message is sent first. Only when a directory is given is it then fetched again from
        /// Sent Items and written out as an .eml file named after the subject.
        /// </summary>
        public void SendEmail(string to, string subject, string body, string saveEmlDir = "")
        {
            Task<string> idEmail = this.Send(to, subject, body);
            idEmail.Wait();
            string id = idEmail.Result;

            if (!string.IsNullOrEmpty(saveEmlDir))
            {
                // A second token and service are created here, because the one used for sending is
                // not kept.
                var service = this.makeConnectionApiKey().Result;

                if (service != null)
                {
                    Directory.CreateDirectory(saveEmlDir);
                    // The separator style of the given directory is kept, so a path that already
                    // uses forward slashes gets a forward slash appended.
                    string splitter = saveEmlDir.Contains("/") ? "/" : "\\";
                    saveEmlDir = saveEmlDir.EndsWith(splitter) ? saveEmlDir : saveEmlDir + splitter;

                    ItemView view = new ItemView(20);
                    view.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                    FindItemsResults<Item> itens = service.FindItems(WellKnownFolderName.SentItems, view);

                    foreach (var item in itens)
                    {
                        string itemId = item.Id.UniqueId;
                        if (itemId == id)
                        {
                            var propsetmime = new Microsoft.Exchange.WebServices.Data.PropertySet(ItemSchema.MimeContent);
                            item.Load(propsetmime);
                        }
                    }

                    // The message is bound by the ID returned from sending. A failed send has
                    // already thrown.
                    // Bind the sent item to an EmailMessage
                    var mimeMessage = EmailMessage.Bind(service, id);

                    // Load the properties specified in the propertySet parameter
                    mimeMessage.Load(new Microsoft.Exchange.WebServices.Data.PropertySet(ItemSchema.MimeContent));
                    MimeContent mime = mimeMessage.MimeContent;

                    // Create a new file stream to facilitate downloading and save as EML file
                    // Characters that a file name cannot hold, path separators among them, become
                    // "_", so the file stays in saveEmlDir.
                    using (var entityStream = new FileStream(saveEmlDir + string.Join("_", subject.Split(Path.GetInvalidFileNameChars())) + ".eml", FileMode.Create))
                    {
                        // Write the contents of the file
                        entityStream.Write(mime.Content, 0, mime.Content.Length);
                    }
                }


            }
        }

        /// <summary>
        /// The mailbox is reached with an app-only token for UserName, using impersonation and the
        /// anchor mailbox header. A token failure is thrown to the caller.
        /// </summary>
        private async Task<ExchangeService> makeConnectionApiKey()
        {
            IConfidentialClientApplication cca = ConfidentialClientApplicationBuilder.Create(AppClientId)
                .WithClientSecret(ApiKey)
                .WithTenantId(AppTenentId)
                .Build();

            string[] ewsScopes = new string[] { ScopeUrl };

            ExchangeService service = null;

            try
            {
                AuthenticationResult authResult = await cca.AcquireTokenForClient(ewsScopes).ExecuteAsync();
                service = new ExchangeService();
                service.Url = new Uri(ExchangeServiceUrl);
                service.Credentials = new OAuthCredentials(authResult.AccessToken);
                service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, UserName);
                service.HttpHeaders.Add("X-AnchorMailbox", UserName);
            }
            catch (Exception)
            {
                throw;
            }

            return service;

        }

       

        /// <returns>Retorna o ID do email enviado</returns>
        private async Task<string> Send(string to, string subject, string body)
        {
            // The connection is awaited synchronously inside this async method, so it blocks the
            // calling thread.
            ExchangeService service = this.makeConnectionApiKey().Result;

            if (service != null)
            {
                try
                {
                    var message = new EmailMessage(service);
                    message.Subject = subject;
                    message.Body = body;
                    message.ToRecipients.Add(to);
                    // The message is saved as a draft before sending, so it already has an item ID
                    // to return.
                    message.Save();
                    message.SendAndSaveCopy();

                    return message.Id.UniqueId;
                }
                catch (Exception)
                {
                    // A send failure reaches the caller, so it is not taken for a sent message.
                    throw;
                }



            }


            return "";
        }
    }
}
