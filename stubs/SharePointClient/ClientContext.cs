// Stand-in for SharePoint CSOM's ClientContext, ClientObject, SharePointOnlineCredentials, Site and Web
// (Microsoft.SharePoint.Client). Sites live in a local folder: appSettings "SharePointLocalRoot" or the
// environment variable SHAREPOINT_LOCAL_ROOT names it, and https://host/sites/x maps to <root>/host/sites/x.
// Load queues an object to be read from disk, Folders.Add/Files.Add queue writes; ExecuteQuery runs the
// writes, then the loads.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security;

namespace Microsoft.SharePoint.Client {
    /// <summary>
    /// Objects read the local folder only when ExecuteQuery calls their Refresh, after every queued
    /// write has run, so a load queued alongside a folder's creation sees that folder.
    /// </summary>
    public abstract class ClientObject {
        internal readonly ClientContext Context;
        internal ClientObject(ClientContext context) { Context = context; }
        internal abstract void Refresh();
    }

    public class ClientContext : IDisposable {
        private readonly List<Action> writes = new List<Action>();
        private readonly List<ClientObject> loads = new List<ClientObject>();
        private Web web;
        private Site site;
        internal readonly string Root;
        internal readonly string SitePath;

        public ClientContext(string webFullUrl) {
            string root = ConfigurationManager.AppSettings["SharePointLocalRoot"] ?? Environment.GetEnvironmentVariable("SHAREPOINT_LOCAL_ROOT");
            if (string.IsNullOrEmpty(root)) throw new InvalidOperationException("Set appSettings SharePointLocalRoot or SHAREPOINT_LOCAL_ROOT to the local SharePoint folder.");
            Uri uri = new Uri(webFullUrl);
            Root = Path.Combine(root, uri.Host);
            SitePath = uri.AbsolutePath.TrimEnd('/');
        }

        /// <summary>
        /// Stored but never checked: any credentials, or none, reach the local folder.
        /// </summary>
        public ICredentials Credentials { get; set; }
        public Site Site => site ?? (site = new Site(this));
        public Web Web => web ?? (web = new Web(this));

        internal string LocalPath(string serverRelativeUrl) =>
            Path.Combine(Root, Uri.UnescapeDataString(serverRelativeUrl).TrimStart('/').Replace('/', Path.DirectorySeparatorChar));

        internal void QueueWrite(Action write) { writes.Add(write); }

        public void Load<T>(T clientObject) where T : ClientObject {
            if (clientObject == null) throw new ArgumentNullException(nameof(clientObject));
            loads.Add(clientObject);
        }

        public void ExecuteQuery() {
            var w = writes.ToArray(); var l = loads.ToArray();
            writes.Clear(); loads.Clear();
            foreach (var write in w) write();
            foreach (var load in l) load.Refresh();
        }

        public void Dispose() { writes.Clear(); loads.Clear(); }
    }

    public class SharePointOnlineCredentials : ICredentials {
        private readonly NetworkCredential credential;
        public SharePointOnlineCredentials(string username, SecureString password) { credential = new NetworkCredential(username, password); }
        public NetworkCredential GetCredential(Uri uri, string authType) => credential;
    }

    public class Site : ClientObject {
        internal Site(ClientContext context) : base(context) { }
        public string Url { get; private set; }
        internal override void Refresh() {
            if (!Directory.Exists(Context.LocalPath(Context.SitePath))) throw new DirectoryNotFoundException("No site at " + Context.SitePath);
            // Url is the server-relative path, such as /sites/x, where CSOM gives the absolute
            // URL.
            Url = Context.SitePath;
        }
    }

    public class Web : ClientObject {
        private ListCollection lists;
        internal Web(ClientContext context) : base(context) { }
        public ListCollection Lists => lists ?? (lists = new ListCollection(Context));
        internal override void Refresh() { }
    }
}
