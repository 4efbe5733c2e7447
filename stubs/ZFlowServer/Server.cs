// Stands in for the ZFlow web API (the workflow REST service that MelleRex.WebService calls through
// BrireRex.WebService.Client). An HttpListener on 127.0.0.1 keeps activities, lawsuits, phases,
// progress entries and demands in memory and serves the routes in MelleRex.Persistence.WSProperties:
// "<anything>/{entity}/{Route}". A record waits for sync while it has a sync action (Activity.Action,
// SyncAction on the others) and no sync status has been reported for it yet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Script.Serialization;

namespace ZFlowServer
{
    /// <summary>
    /// Start picks a free loopback port when given 0 by briefly binding a TcpListener, then a
    /// background thread accepts requests and hands each to the thread pool. Serve answers 401
    /// unless the Authorization header is Bearer followed by non-blank text, and 404 unless the
    /// second-to-last path segment is an integer entity id; Route then runs under a lock on the
    /// shared store, matching verb and last segment. Lawsuit link and sync routes take the record
    /// kind from the route name: UpdateLawsuitPhaseLink (22 characters) loses six leading and four
    /// trailing ones, giving LawsuitPhase. A KeyNotFoundException becomes 404, any other exception
    /// 400, and string replies are sent as they are, others as JSON.
    /// </summary>
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<string, List<Dictionary<string, object>>> store = new Dictionary<string, List<Dictionary<string, object>>>();

        /// <summary>Names of responsibles that CheckResponsibleAvailability reports as not available.</summary>
        public HashSet<string> Absent { get; } = new HashSet<string>();
        public string Url { get; private set; }
        /// <summary>Writes one line per request to the console (the program sets it).</summary>
        public bool Log { get; set; }

        /// <summary>Stores a record of a kind (Activity, Lawsuit, LawsuitPhase, LawsuitPhaseProgress, LawsuitDemand).</summary>
        public void Add(string kind, object record)
        {
            var r = record as Dictionary<string, object> ?? (Dictionary<string, object>)json.DeserializeObject(json.Serialize(record));
            lock (store) List(kind).Add(r);
        }

        /// <summary>Listens on 127.0.0.1 at the port given, or at a free one when it is 0.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new System.Threading.Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                System.Threading.ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            int code = 200;
            object reply;
            try
            {
                string auth = ctx.Request.Headers["Authorization"] ?? "";
                string[] parts = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (!auth.StartsWith("Bearer ") || auth.Trim().Length == "Bearer".Length) { code = 401; reply = "Unauthorized"; }
                else if (parts.Length < 2 || !int.TryParse(parts[parts.Length - 2], out int entity)) { code = 404; reply = "Not found"; }
                else
                    lock (store)
                        reply = Route(ctx.Request.HttpMethod, parts[parts.Length - 1], entity,
                            body.Length > 0 ? json.DeserializeObject(body) as Dictionary<string, object> : null);
            }
            catch (KeyNotFoundException e) { code = 404; reply = e.Message; }
            catch (Exception e) { code = 400; reply = e.Message; }
            if (Log) Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + code);
            byte[] bytes = Encoding.UTF8.GetBytes(reply as string ?? json.Serialize(reply));
            try
            {
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        private object Route(string verb, string route, int e, Dictionary<string, object> b)
        {
            string kind = route.StartsWith("UpdateLawsuit") ? route.Substring(6, route.Length - 10) : null;
            switch (verb + " " + route)
            {
                case "GET Test_ActivitiesToSync": return Waiting("Activity", "Action", e);
                case "GET LawsuitsToSync": return Waiting("Lawsuit", "SyncAction", e);
                case "GET LawsuitPhasesToSync": return Waiting("LawsuitPhase", "SyncAction", e);
                case "GET LawsuitPhaseProgressToSync": return Waiting("LawsuitPhaseProgress", "SyncAction", e);
                case "GET LawsuitDemandsToSync": return Waiting("LawsuitDemand", "SyncAction", e);
                case "GET ActivitiesToCreateDataJuri": return Of("Activity", e).Where(a => string.IsNullOrEmpty(a.S("DataJuri"))).ToList();
                case "GET ActivitiesToCanceling": return ToCancel(e);
                case "PUT ActivityCreate":
                    b["EntityId"] = e;
                    b["Id"] = List("Activity").Select(a => Convert.ToInt32(a.Get("Id"))).DefaultIfEmpty(0).Max() + 1;
                    b.Remove("SyncStatus");
                    List("Activity").Add(b);
                    return b;
                case "PUT UpdateActivityUrl": return Set(Find("Activity", e, b["Id"]), "DataJuri", b["DataJuri"]);
                case "PUT UpdateActivityCaseUrl": return Set(Find("Activity", e, b["Id"]), "CaseURL", b["CaseURL"]);
                case "PUT UpdateActivityFieldValue":
                    var activity = Find("Activity", e, b["activityId"]);
                    if (!(activity.Get("Fields") is Dictionary<string, object>)) activity["Fields"] = new Dictionary<string, object>();
                    ((Dictionary<string, object>)activity["Fields"])[(string)b["name"]] = b["value"];
                    return activity;
                case "PUT UpdateActivitySync": return Set(Find("Activity", e, b["activityId"]), "SyncStatus", b["syncStatus"]);
                case "PUT UpdateAttachmentLink":
                    // The body names no attachment: the one whose name ends the url, else the first without a link.
                    var files = (Find("Activity", e, b["activityId"]).Get("Attachments") as IEnumerable ?? new object[0]).OfType<Dictionary<string, object>>().ToList();
                    string url = (string)b["url"], name = Uri.UnescapeDataString(url.Split('/').Last());
                    var file = files.FirstOrDefault(f => f.S("Name") == name) ?? files.FirstOrDefault(f => string.IsNullOrEmpty(f.S("Link")));
                    if (file == null) throw new KeyNotFoundException("No attachment for " + url);
                    return Set(file, "Link", url);
                case "PUT ActivityDone": return Set(Find("Activity", e, b["activityId"]), "Status", "Done");
                case "PUT ActivityCanceled":
                    Set(Find("Activity", e, b["activityId"]), "Status", "Canceled");
                    return ToCancel(e);
                case "POST CheckResponsibleAvailability":
                    return new Dictionary<string, object> { { "name", b["name"] }, { "available", !Absent.Contains((string)b["name"]) } };
            }
            if (verb == "PUT" && route.EndsWith("Link") && kind != null)
            {
                var obj = (Dictionary<string, object>)b["obj"];
                return Set(Find(kind, e, obj["Id"]), "Link", obj["Link"]);
            }
            if (verb == "PUT" && route.EndsWith("Sync") && kind != null)
                return Set(Find(kind, e, b["id"]), "SyncStatus", b["status"]);
            throw new KeyNotFoundException("No route " + verb + " " + route);
        }

        private List<Dictionary<string, object>> List(string kind)
        {
            if (!store.TryGetValue(kind, out var list)) store[kind] = list = new List<Dictionary<string, object>>();
            return list;
        }

        private IEnumerable<Dictionary<string, object>> Of(string kind, int e) =>
            List(kind).Where(r => Convert.ToInt32(r.Get("EntityId")) == e);

        private List<Dictionary<string, object>> Waiting(string kind, string action, int e) =>
            Of(kind, e).Where(r => !string.IsNullOrEmpty(r.S(action)) && !r.ContainsKey("SyncStatus")).ToList();

        private List<Dictionary<string, object>> ToCancel(int e) =>
            Of("Activity", e).Where(a => string.Equals(a.S("Action"), "CANCEL", StringComparison.OrdinalIgnoreCase) && a.S("Status") != "Canceled").ToList();

        private Dictionary<string, object> Find(string kind, int e, object id) =>
            Of(kind, e).FirstOrDefault(r => Convert.ToInt32(r.Get("Id")) == Convert.ToInt32(id))
            ?? throw new KeyNotFoundException("No " + kind + " " + id + " in entity " + e);

        private static Dictionary<string, object> Set(Dictionary<string, object> record, string key, object value)
        {
            record[key] = value;
            return record;
        }
    }

    internal static class RecordExtensions
    {
        internal static object Get(this Dictionary<string, object> r, string key) => r.TryGetValue(key, out var v) ? v : null;
        internal static string S(this Dictionary<string, object> r, string key) => r.Get(key) as string;
    }
}
