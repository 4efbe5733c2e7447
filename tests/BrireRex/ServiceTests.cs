using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrireRex.Logger;
using BrireRex.Util;
using BrireRex.WebService;
using Xunit;

namespace Tests
{
    /// <summary>Jobs that reach outside the process (HTTP, files under settings, event log, cscript); one class so they run one at a time.</summary>
    [Collection("SharePointLocalRoot")]
    public class BrireRexServiceTests
    {
        /// <summary>Serves 127.0.0.1 on a free port: "/fail" answers 500, any other path echoes "METHOD path auth body".</summary>
        sealed class Listener : IDisposable
        {
            readonly HttpListener http = new HttpListener();
            public readonly string Url;
            public Listener()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
                probe.Stop();
                http.Prefixes.Add(Url + "/"); http.Start();
                Task.Run(() => {
                    while (http.IsListening) {
                        HttpListenerContext c;
                        try { c = http.GetContext(); } catch { return; }
                        string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                        byte[] answer = Encoding.UTF8.GetBytes($"{c.Request.HttpMethod} {c.Request.Url.AbsolutePath} {c.Request.Headers["Authorization"]} {body}");
                        c.Response.StatusCode = c.Request.Url.AbsolutePath == "/fail" ? 500 : 200;
                        c.Response.OutputStream.Write(answer, 0, answer.Length);
                        c.Response.Close();
                    }
                });
            }
            public void Dispose() { http.Stop(); http.Close(); }
        }

        static string EnvOr(string name, string value)
        {
            string v = System.Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(v)) System.Environment.SetEnvironmentVariable(name, v = value);
            return v;
        }

        [Fact]
        public void ClientRequestsAgainstLocalListener()
        {
            using (var l = new Listener())
            {
                var client = new Client(l.Url);
                Assert.Equal("GET /items Bearer tok ", client._request("GET", "/items", "tok", contentType: null, body: string.Empty));
                // 004's form (contentType, body, executor) sends the body as the data.
                Assert.Equal("PUT /items Bearer tok {\"a\":1}", client._request("PUT", "/items", "tok", contentType: null, body: "{\"a\":1}", executor: null));
                Assert.Equal("POST /new Bearer tok {}", client._request("POST", "/new", "tok", null, "{}"));
                Assert.Equal("Erro", client._request("PUT", "/fail", "tok", null, "{}"));
                Assert.Contains("500", client._request("GET", "/fail", "tok", null, string.Empty));
                Assert.Null(client._request("DELETE", "/items", "tok", null, string.Empty));
            }
        }

        [Fact]
        public void DownloaderFetchesOrCopiesIntoCreatedFolder()
        {
            using (var t = new BrireRexTemp())
            using (var l = new Listener())
            {
                string dest = t.Dir + "\\in\\box\\";
                new Downloader().DownloadFile(l.Url + "/doc", dest, "a.txt");
                Assert.Equal("GET /doc  ", File.ReadAllText(Path.Combine(t.Dir, "in", "box", "a.txt")));
                // An existing file is kept; a local source is copied.
                File.WriteAllText(t["src.txt"], "local");
                new Downloader().DownloadFile(t["src.txt"], dest, "a.txt");
                new Downloader().DownloadFile(t["src.txt"], dest, "b.txt");
                Assert.Equal("GET /doc  ", File.ReadAllText(Path.Combine(t.Dir, "in", "box", "a.txt")));
                Assert.Equal("local", File.ReadAllText(Path.Combine(t.Dir, "in", "box", "b.txt")));
                Assert.Throws<FileNotFoundException>(() => new Downloader().DownloadFile(t["none.txt"], dest, "c.txt"));

                IO.CreateDirectory(t.Dir + "\\x\\y");
                Assert.True(Directory.Exists(t["x"]));
                Assert.False(Directory.Exists(Path.Combine(t.Dir, "x", "y")));
            }
        }

        [Fact]
        public void SharePointManagerOnLocalFolder()
        {
            string root = EnvOr("SHAREPOINT_LOCAL_ROOT", Path.Combine(Path.GetTempPath(), "sharepoint-local"));
            string host = Guid.NewGuid().ToString("N") + ".sharepoint.test";
            string site = Path.Combine(root, host, "sites", "zion");
            Directory.CreateDirectory(Path.Combine(site, "Documentos", "Consultas", "Cliente 5", "0123"));
            Directory.CreateDirectory(Path.Combine(site, "Outros"));
            try
            {
                using (var t = new BrireRexTemp())
                {
                    var sp = new SharePointManager("user", "secret");
                    sp.ConnectToSharePointOnline($"https://{host}/sites/zion");
                    Assert.Equal(new[] { "Documentos", "Outros" }, sp.GetCollections().Select(c => c.Title));
                    var docs = sp.GetCollection("Documentos");

                    // "123" is its own folder beside "0123".
                    var folder = sp.BuildFolder(docs, "Consultas/Cliente 5./123");
                    Assert.Equal("/sites/zion/Documentos/Consultas/Cliente 5/123", folder.ServerRelativeUrl);
                    Assert.True(Directory.Exists(Path.Combine(site, "Documentos", "Consultas", "Cliente 5", "123")));

                    Assert.Equal("relat.txt", sp.UploadFile(folder, "rel#at.txt", Convert.ToBase64String(Encoding.UTF8.GetBytes("hello"))).Name);
                    File.WriteAllText(t["local.txt"], "second");
                    Assert.Equal("relat (1).txt", sp.UploadFile(folder, "relat.txt", t["local.txt"]).Name);
                    Assert.Null(sp.UploadFile(folder, "bad.txt", "not base64!"));

                    var found = sp.GetFolder(docs, "Consultas/Cliente 5/123");
                    Assert.Equal(folder.ServerRelativeUrl, found.ServerRelativeUrl);
                    Assert.Equal("hello", File.ReadAllText(sp.DownloadFile(found, "relat.txt", t.Dir)));
                    Assert.Equal("second", File.ReadAllText(Path.Combine(site, "Documentos", "Consultas", "Cliente 5", "123", "relat (1).txt")));
                    Assert.Equal(string.Empty, sp.DownloadFile(found, "none.txt", t.Dir));
                    // A first segment missing from the list root is created too; until then it is not found.
                    Assert.Null(sp.GetFolder(docs, "Novos/Ana Lima"));
                    Assert.Equal("/sites/zion/Documentos/Novos/Ana Lima", sp.BuildFolder(docs, "Novos/Ana Lima").ServerRelativeUrl);
                    Assert.ThrowsAny<Exception>(() => sp.ConnectToSharePointOnline($"https://{host}/sites/none"));
                }
            }
            finally
            {
                Directory.Delete(Path.Combine(root, host), true);
                if (!Directory.EnumerateFileSystemEntries(root).Any()) Directory.Delete(root);
            }
        }

        [Fact]
        public void ConsoleAndFileLoggersWriteLines()
        {
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { Log.To(Log.CONSOLE).error("console line"); }
            finally { Console.SetOut(old); }
            Assert.Matches(@"(?m)^\[ERROR\], \d\d:\d\d:\d\d \d\d/\d\d/\d{4} - console line\r?$", sw.ToString());

            string data = EnvOr("PROGRAMDATA", Path.Combine(Path.GetTempPath(), "brirerex-programdata"));
            string logs = Path.Combine(data, "Contoso Software", "Zion Desktop User Suite", "Logs");
            try
            {
                ILog file = Log.To(Log.FILE);
                file.info("one"); file.info("two"); file.debug("three");
                Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(Path.Combine(logs, "application-info.log")).Select(x => x.Substring(x.IndexOf(" - ") + 3)));
                Assert.StartsWith("[DEBUG], ", File.ReadAllLines(Path.Combine(logs, "application-debug.log")).Last());
            }
            finally { Directory.Delete(data.Contains("brirerex-programdata") ? data : Path.Combine(data, "Contoso Software"), true); }
        }

        [Fact]
        public void WindowsLoggerWritesEventLogEntries()
        {
            string old = System.Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            string store = Path.Combine(Path.GetTempPath(), "brirerex-eventlog-" + Guid.NewGuid().ToString("N"));
            if (old == null || !old.StartsWith("local:")) System.Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                ILog log = Log.To(Log.WINDOWS);
                log.debug("d"); log.error("e"); log.info("i");
                var last = new EventLog("BrireRex").Entries.Cast<EventLogEntry>().Reverse().Take(3).Reverse().ToList();
                Assert.Equal(new[] { "d", "e", "i" }, last.Select(e => e.Message.Trim()));
                Assert.Equal(new[] { EventLogEntryType.SuccessAudit, EventLogEntryType.Error, EventLogEntryType.Information }, last.Select(e => e.EntryType).ToArray());
                Assert.All(last, e => Assert.Equal("Contoso SelreFen", e.Source));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", old);
                if (Directory.Exists(store)) Directory.Delete(store, true);
            }
        }

        [Fact]
        public void CallScriptRunsThroughCscriptStandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "cscript", "cscript"))) dir = Path.GetDirectoryName(dir);
            string stub = Path.Combine(dir, "stubs", "cscript");
            string path = System.Environment.GetEnvironmentVariable("PATH");
            if (!path.Split(Path.PathSeparator).Contains(stub)) System.Environment.SetEnvironmentVariable("PATH", stub + Path.PathSeparator + path);
            EnvOr("TEMP", Path.GetTempPath());

            using (var t = new BrireRexTemp())
            {
                // Inline script text goes through a temp file; only exit code 1 counts as valid.
                Assert.True(CallScript.ExecuteValidationVBScript("If Len(WScript.Arguments(0)) > 0 Then\r\n  WScript.Quit 1\r\nEnd If", "a\"b"));
                File.WriteAllText(t["check.vbs"], "WScript.Quit 0");
                Assert.False(CallScript.ExecuteValidationVBScript(t["check.vbs"], "x"));
                File.WriteAllText(t["none.vbs"], "WScript.Echo 1");
                Assert.False(CallScript.ExecuteValidationVBScript(t["none.vbs"], null));
            }
        }
    }
}
