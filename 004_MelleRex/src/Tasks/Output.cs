/*
 * Sends one file's extracted field values, or a demo run, through the shared browser handler to an
 * output source, then waits in the background for the handler to finish. Both Execute overloads
 * return at once after starting a worker thread and a watcher thread. The watcher checks
 * handler.Main every second, gives up after limitTime seconds, closes the browser and clears
 * Running, which JobManager polls before its next call. Both overloads share one stopwatch and one
 * handler field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleRex.Models.Items;
using MelleRex.Models.Source;
using BrireRex.Binder.Output;
using MelleRex.Handlers;
using MelleRex.Persistence;
using System.IO;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using File = MelleRex.Models.Items.File;

namespace MelleRex.Tasks
{
    internal class Output
    {
        private bool running;
        public bool Running => running;

        private Handlers.Browser handler;

        public Output()
        {
            running = false;
        }

        /// <summary>
        /// Seconds the watcher waits, compared with stopwatch.Elapsed.TotalSeconds; 1200 gives 20
        /// minutes.
        /// </summary>
        private int limitTime = 1200;

        Stopwatch stopwatch = new Stopwatch();
        
        public void Execute(Origin source, File file)
        {
            running = true;
            stopwatch.Start();
            Application.Current.Dispatcher.Invoke(() => { handler = Handlers.Browser.Instance; });
            new Thread(() =>
            {
                Thread main = new Thread(() =>
                {
                    try
                    {
                        // Dispatcher.Invoke rethrows an exception raised on the UI thread, so a
                        // failure in map or in the handler reaches the catch below and marks the
                        // file ERROR.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            map(file);
                            handler.Source = source;

                            Directory.CreateDirectory(Path.Combine(Basic.DoneFolder, source.Title));
                            
                            handler.ExecuteAndMove(file, Path.Combine(Basic.DoneFolder, source.Title));
                        });
                    }
                    catch(Exception ex)
                    {
                        file.Status = "ERROR";
                    }
                });

                main.Start();

                new Thread(() =>
                {
                    // A null Main means the handler has not started yet; if it never starts, only
                    // the time limit ends the wait.
                    while(handler.Main == null || handler.Main.IsAlive)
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
                }).Start();
            }).Start();
        }

        public void Execute(Origin source)
        {
            running = true;
            stopwatch.Start();
            
            Application.Current.Dispatcher.Invoke(() => { handler = Handlers.Browser.Instance; });
            new Thread(() =>
            {
                Thread main = new Thread(() =>
                {
                    try
                    {
                        // Unlike the file overload, a failure here changes no status, since there
                        // is no file to mark.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;
                            Directory.CreateDirectory(Path.Combine(Basic.DoneFolder, source.Title));
                            handler.ExecuteDemo();
                        });
                    }
                    catch(Exception ex)
                    {
                    }
                });

                main.Start();

                new Thread(() =>
                {
                    while(handler.Main == null || handler.Main.IsAlive)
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
                }).Start();
            }).Start();
        }

        /// <summary>
        /// Fills handler.DictionaryValues with every search field of every page, keyed by the
        /// field's FullName. Date fields are parsed with DateTime.Parse under the current culture
        /// and rewritten in place as dd/MM/yyyy, so the file's metadata object also holds the new
        /// form. A value that does not parse throws FormatException, which ends the run with the
        /// file marked ERROR.
        /// </summary>
        private void map(File file)
        {
            List<System.Collections.Concurrent.ConcurrentBag<Field>> elements = file.METAObject.Pages.Select(p => p.SearchElements).ToList();
            elements.ForEach(PageElements =>
            {
                PageElements.ToList().ForEach(f =>
                {
                    if (f.Type == "Date")
                    {
                        f.Value = DateTime.Parse(f.Value).ToString("dd/MM/yyyy");
                    }
                    handler.DictionaryValues.Add(f.FullName, f.Value);
                });
            });
        }
    }
}
