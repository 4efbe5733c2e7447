using System;
using System.IO;
using System.Windows;
using MelleRex.Models.Workflow;
using MelleRex.Persistence;
using MelleRex.Tasks;

namespace MelleRex
{
    /// <summary>
    /// Starts the robot: the WPF application the tasks dispatch to, the workflow read from
    /// Basic.WorkflowFullPath and the JobManager in the mode given as the first argument
    /// (Activities, Lawsuits, Publications, Demo or Local; Activities when none is given).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Browser windows close after every job, so only an explicit shutdown ends the program.
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // Browser reads Persistence\orgao.json from the current directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Basic.SearchResultFolder);
            Directory.CreateDirectory(Basic.LogsFolder);
            var workflow = new Models.Process.Workflow(new RoadMap(Basic.WorkflowFullPath));
            var jobManager = new JobManager(workflow, true, args.Length > 0 ? args[0] : "Activities");
            app.Run();
        }
    }
}
