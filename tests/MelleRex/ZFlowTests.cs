/*
 * Drives the ZFlow web-service clients against a local HTTP server started for each test. The
 * constructor points the static WSProperties.UrlApi at that server. Tests seed records with
 * server.Add, read them back through the WS clients as models, and call the models' update
 * methods. Each change is checked on the next read. Because UrlApi is static, every client in a
 * test uses the URL set last, which the failure test relies on when it points it at a closed port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using M = MelleRex.Models.ZFlow;
using WS = MelleRex.WebService;
using WSProperties = MelleRex.Persistence.WSProperties;

namespace Tests.MelleRex
{
    /// <summary>The ZFlow clients as JobManager, Browser and the ZFlow models call them, against the stand-in on 127.0.0.1.</summary>
    public class ZFlowTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own server, and Dispose stops
        /// it.
        /// </summary>
        private readonly ZFlowServer.Server server = new ZFlowServer.Server();

        public ZFlowTests()
        {
            server.Start();
            // Static, so it must be set before any client is built; each test's constructor sets
            // it again.
            WSProperties.UrlApi = server.Url + "api/";
        }

        public void Dispose() => server.Stop();

        [Fact]
        public void ActivitiesToSyncComeBackAsModelsAndTheUpdatesShowOnTheNextRead()
        {
            server.Add("Activity", new { EntityId = 3, Id = 10, Action = "SHAREPOINT", Subject = "Consulta", Fields = new { A = "1" }, Attachments = new[] { new { EntityId = 3, ActivityId = 10, Name = "peça 1.pdf" } } });
            server.Add("Activity", new { EntityId = 3, Id = 11, Subject = "sem ação" });
            // Only Id 10 should come back: 11 has no Action, and 12 belongs to EntityId 4.
            server.Add("Activity", new { EntityId = 4, Id = 12, Action = "UPDATE" });

            M.Activity activity = new WS.Activity().ActivityToSync().Single();
            Assert.Equal(new object[] { 10, "SHAREPOINT", "Consulta", "1", "peça 1.pdf" },
                new object[] { activity.Id, activity.Action, activity.Subject, activity.Fields["A"], activity.Attachments[0].Name });

            activity.DataJuri = "http://127.0.0.1/dj/10";
            activity.UpdateActivityUrl();
            activity.UpdateActivityFieldValue("Link do Sharepoint", "http://127.0.0.1/sp/Consultas");
            activity.Attachments[0].Link = new Uri("http://127.0.0.1/sp/Consultas/pe%C3%A7a%201.pdf");
            activity.Attachments[0].UpdateLinkOnZion();
            activity.DoneActivity();

            // A new read from the server rather than the object changed above, so the asserts
            // check what was stored; DoneActivity shows up as Status "Done".
            M.Activity read = new WS.Activity().ActivityToSync().Single();
            Assert.Equal(new object[] { "http://127.0.0.1/dj/10", "http://127.0.0.1/sp/Consultas", activity.Attachments[0].Link, "Done" },
                new object[] { read.DataJuri, read.Fields["Link do Sharepoint"], read.Attachments[0].Link, read.Status });

            // Once synced with 2, the activity drops out of the list.
            read.UpdateActivitySycn(2);
            Assert.Empty(new WS.Activity().ActivityToSync());
        }

        [Fact]
        public void CreatedActivityIsStoredAndCancelingRemovesItFromTheList()
        {
            var created = new M.Activity { TypeId = 152, Subject = "Verificar", Client = "ACME" };
            created.Fields.Add("3", "PASTA-1");
            // The stored record comes back with EntityId 3 and Id 1, as the asserts below expect.
            created.createActivity();
            M.Activity stored = new WS.Activity().ActivitiesToCreateDataJuri().Single();
            Assert.Equal(new object[] { 3, 1, 152, "Verificar", "PASTA-1" },
                new object[] { stored.EntityId, stored.Id, stored.TypeId, stored.Subject, stored.Fields["3"] });

            // A record with Action CANCEL is what ActivityToCanceling lists here.
            server.Add("Activity", new { EntityId = 3, Id = 20, TypeId = 4, Action = "CANCEL" });
            M.Activity toCancel = new WS.Activity().ActivityToCanceling().Single();
            toCancel.CanceledActivity();
            Assert.Empty(new WS.Activity().ActivityToCanceling());
        }

        [Theory]
        [InlineData("Lawsuit")]
        [InlineData("LawsuitPhase")]
        [InlineData("LawsuitPhaseProgress")]
        [InlineData("LawsuitDemand")]
        public void LawsuitRecordsToSyncTakeTheLinkAndLeaveTheListOnceSynced(string kind)
        {
            // Same three-record pattern as the activity test: only Id 7 on EntityId 3 with a
            // non-empty SyncAction should be listed.
            server.Add(kind, new { EntityId = 3, Id = 7, LawsuitId = 1, SyncId = 9, SyncAction = "CREATE", Fields = new { Assunto = "Cível" } });
            server.Add(kind, new { EntityId = 3, Id = 8, SyncAction = "" });
            server.Add(kind, new { EntityId = 4, Id = 7, SyncAction = "UPDATE" });

            // The four lawsuit models are different types, so their members are read and called by
            // name through reflection.
            object record = ToSync(kind).Single();
            Assert.Equal(7, Get(record, "Id"));
            Assert.Equal("Cível", ((Dictionary<string, string>)Get(record, "Fields"))["Assunto"]);

            record.GetType().GetProperty("Link").SetValue(record, "http://127.0.0.1/dj/" + kind);
            Call(record, "UpdateUrl");
            // Read back from the server to see the stored Link.
            Assert.Equal("http://127.0.0.1/dj/" + kind, Get(ToSync(kind).Single(), "Link"));

            Call(record, "UpdateSycn", 2);
            Assert.Empty(ToSync(kind));
        }

        [Fact]
        public void CheckResponsibleAvailabilityAnswersForTheNameGiven()
        {
            server.Absent.Add("Ana Souza");
            // A name in server.Absent is reported as unavailable and any other name as available;
            // the reply is checked as raw JSON text.
            Assert.Contains("\"available\":false", (string)new WS.ZFlow().CheckResponsibleAvailability("Ana Souza", "ana@example.com"));
            Assert.Contains("\"available\":true", (string)new WS.ZFlow().CheckResponsibleAvailability("Bia Lima", "bia@example.com"));
        }

        [Fact]
        public void ServerNotAnsweringBreaksTheListReadsWhileTheUpdatesOnlyReturnTheErrorText()
        {
            // Binding to port 0 lets the system pick a free port, and stopping the listener right
            // away leaves that port closed, so each request below fails to connect.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            WSProperties.UrlApi = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/api/";
            probe.Stop();

            // The list reads parse whatever text the client returns, so a failed connection
            // surfaces as a JSON exception.
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => new WS.Activity().ActivityToSync());
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => new WS.Lawsuit().LawsuitsToSync());
            // The client hands back the exception's message as the reply.
            Assert.False(string.IsNullOrEmpty(new WS.Activity().UpdateActivitySync(new M.Activity { Id = 1 }, 2)));
            // An update on a lawsuit returns without throwing.
            new M.Lawsuit { Id = 1 }.UpdateSycn(5);
            // Cancelling, unlike the other updates here, throws ArgumentException when the server
            // can't be reached.
            Assert.ThrowsAny<ArgumentException>(() => new M.Activity { Id = 1 }.CanceledActivity());
        }

        /// <summary>
        /// Maps a kind to its client; any other string falls through to the LawsuitDemand client,
        /// so a mistyped kind would test demands.
        /// </summary>
        private static List<object> ToSync(string kind)
        {
            switch (kind)
            {
                case "Lawsuit": return new WS.Lawsuit().LawsuitsToSync().Cast<object>().ToList();
                case "LawsuitPhase": return new WS.LawsuitPhase().LawsuitPhasesToSync().Cast<object>().ToList();
                case "LawsuitPhaseProgress": return new WS.LawsuitPhaseProgress().LawsuitPhaseProgressToSync().Cast<object>().ToList();
                default: return new WS.LawsuitDemand().LawsuitDemandsToSync().Cast<object>().ToList();
            }
        }

        /// <summary>
        /// GetProperty returns null for an unknown name, so a mistyped name ends in
        /// NullReferenceException rather than a clear failure.
        /// </summary>
        private static object Get(object record, string name) => record.GetType().GetProperty(name).GetValue(record);

        /// <summary>
        /// Invoke wraps any exception thrown by the method in a TargetInvocationException.
        /// </summary>
        private static void Call(object record, string method, params object[] args) => record.GetType().GetMethod(method).Invoke(record, args);
    }
}
