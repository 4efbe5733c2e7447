/*
 * Runs one input source through the shared browser handler in the background and saves results
 * under a dated subfolder of the search result folder. Execute returns at once after starting its
 * threads. A watcher thread checks every second until the handler's Main thread finishes or the
 * time limit passes, then closes the browser and clears Running, which JobManager polls. A call
 * made while a run is active is ignored.
 */
using System;
using MelleRex.Models.Process;
using MelleRex.Handlers;
using MelleRex.Persistence;
using System.IO;
using System.Windows;
using System.Threading;
using MelleRex.Models.Source;
using MelleRex.WebService;
using MelleRex.Models.ZFlow;
using System.Diagnostics;
using Activity = MelleRex.WebService.Activity;

namespace MelleRex.Tasks
{
    internal class Input
    {
        private bool running;
        public bool Running => running;

        private Handlers.Browser handler;

        public Input()
        {
            running = false;
        }
        
        private int limitTime = 960; //Temo limite de 16 minutos para executar
        
        Stopwatch stopwatch = new Stopwatch();
            
        public void Execute(Origin source)
        {
            if (running) return;
            running = true;
            stopwatch.Start();
            
            // Invoke is synchronous, so handler is set before either thread starts and the watcher
            // never reads a null handler.
            Application.Current.Dispatcher.Invoke(() => { handler = Handlers.Browser.Instance; });
            new Thread(() =>
            {
                Thread main = new Thread(() =>
                {
                    string outputFolder = Path.Combine(Basic.SearchResultFolder, source.OutputFolder , DateTime.Now.ToString("yyyyMMdd"));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        handler.Source = source;
                        handler.ExecuteAndSave(outputFolder);
                    });
                });

                main.Start();

                new Thread(() =>
                {
                    // A null Main means the handler has not started its work yet, so the watcher
                    // keeps waiting; if it never starts, only the time limit ends the loop.
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                    stopwatch.Stop();
                    stopwatch.Reset();
                    Application.Current.Dispatcher.Invoke(() => { handler.Close(); });
                    running = false;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }).Start();
            }).Start();
        }
    }
}
