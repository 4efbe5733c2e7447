// Stands in for the ZFlow web API: runs the in-memory replacement server as a program.
// Usage: ZFlowServer.exe [port] [seed.json]. The seed is a JSON object with lists named
// Activity, Lawsuit, LawsuitPhase, LawsuitPhaseProgress, LawsuitDemand (records as the API sends
// them) and Absent (names of responsibles that are not available).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace ZFlowServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var server = new Server { Log = true };
            if (args.Length > 1)
            {
                var seed = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(File.ReadAllText(args[1]));
                foreach (var list in seed)
                    foreach (var item in (IEnumerable)list.Value)
                        if (list.Key == "Absent") server.Absent.Add((string)item);
                        else server.Add(list.Key, (Dictionary<string, object>)item);
            }
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine("ZFlow stand-in listening on " + server.Url + "api/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
