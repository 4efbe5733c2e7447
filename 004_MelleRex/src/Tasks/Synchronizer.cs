/*
 * Runs browser-driven sync jobs against the shared Browser instance, with a time cap. Each Execute
 * overload and SyncFromLocal fetches Browser.Instance on the UI dispatcher, then starts a launcher
 * thread. The launcher starts a worker, which runs the chosen browser action back on the
 * dispatcher, and a watcher, which polls until the browser's Main ends or the limit passes and
 * then closes the browser. Running is set when a job starts and cleared only after that close.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using MelleRex.Handlers;
using MelleRex.Models.Source;
using MelleRex.Models.ZFlow;
using MelleRex.Persistence;

namespace MelleRex.Tasks
{
    /// <summary>
    /// Every job shares one stopwatch, one running flag and one handler field, so each job relies
    /// on the previous watcher having finished, with Running false, before the next starts.
    /// </summary>
    internal class Synchronizer
    {
        #region Properties

        /// <summary>
        /// This value is compared with Stopwatch.Elapsed.TotalSeconds, so its unit is seconds.
        /// </summary>
        private int limitTime = 300; // 5 Minutes
        /// <summary>
        /// Each job starts the stopwatch, and its watcher stops and resets it, so a new job's timer
        /// begins at zero only once the previous watcher is done.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Other threads read this flag through Running; the job method sets it synchronously and
        /// the end of its watcher thread clears it.
        /// </summary>
        private bool running = false;
        public bool Running { get { return running; } }

        /// <summary>
        /// The worker, the watcher and the final close all read this field rather than a local
        /// copy.
        /// </summary>
        private Browser handler;
        #endregion
        #region Constructor
        public Synchronizer()
        {
            running = false;
        }
        #endregion
        #region Activity
        /// <summary>
        /// Compares Action after ToUpper, so "update" and "Update" both match. UPDATE runs only
        /// when DataJuri is non-empty; CREATE, CREATECASE, CLOSE and SHAREPOINT follow. Any other
        /// value, or UPDATE with an empty DataJuri, runs no action but still goes through the
        /// watch-and-close cycle.
        /// </summary>
        public void Execute(Origin source, Activity activity)
        {

            running = true;

            stopwatch.Start();

            // Invoke runs synchronously, so handler is set before any of the threads below read
            // it.
            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            // Execute returns as soon as this launcher thread starts. The launcher then starts the
            // worker and the watcher and exits.
            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // The browser call runs synchronously on the dispatcher, so the worker
                        // blocks until the action returns. Invoke rethrows any exception from the
                        // action into the catch below.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;

                            // A null Action throws here, and the catch below reports the
                            // exception.
                            if (activity.Action.ToUpper() == "UPDATE" && !string.IsNullOrEmpty(activity.DataJuri))
                            {
                                handler.UpdateActivity(activity);
                            }
                            else if (activity.Action.ToUpper() == "CREATE")
                            {
                                handler.CreateSubActivity(activity);
                            }
                            else if (activity.Action.ToUpper() == "CREATECASE")
                            {
                                handler.CreateCase(activity);
                            }
                            else if (activity.Action.ToUpper() == "CLOSE")
                            {
                                handler.CloseCase(activity);
                            }
                            else if (activity.Action.ToUpper() == "SHAREPOINT")
                            {
                                Console.WriteLine(activity.Id);

                                handler.UploadAttachments(activity);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Nothing catches an exception on this bare worker thread, so it is
                        // reported here with its stack trace instead of ending the process; the
                        // watcher below still closes the browser.
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                // The worker is not joined, so the watcher runs alongside it rather than after it.
                thread.Start();

                new System.Threading.Thread(() =>
                {
                    // The loop keeps waiting while Main is null or still alive, so a job whose
                    // Main never gets set runs until the time limit.
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        // With one-second sleeps, a run past 300 s is caught within roughly a
                        // second.
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            // Only the activity overload reports a timeout back, via
                            // UpdateActivitySycn(3); the others just break.
                            activity.UpdateActivitySycn(3);
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    // Reset returns Elapsed to zero, so the next job's Start begins counting
                    // fresh.
                    stopwatch.Stop();
                    stopwatch.Reset();

                    // The browser is closed on the dispatcher whether the action finished or the
                    // limit was reached.
                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    // The flag is cleared last, so a caller polling Running sees false only after
                    // the close has returned.
                    running = false;
                }).Start();
            }).Start();
        }

        #endregion
        #region Lawsuit
        /// <summary>
        /// Uses the same launcher, worker and watcher pattern, dispatching on SyncAction: UPDATE
        /// calls UpdateLawsuit and CREATE calls CreateLawsuit. Any other value runs nothing, and a
        /// timeout just ends the wait.
        /// </summary>
        public void Execute(Origin source, Lawsuit lawsuit)
        {
            
            running = true;

            stopwatch.Start();

            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;

                            if (lawsuit.SyncAction.ToUpper() == "UPDATE")
                            {
                                handler.UpdateLawsuit(lawsuit);
                            }
                            // This is a separate if rather than an else-if, but one value can't
                            // equal both strings, so at most one action runs.
                            if (lawsuit.SyncAction.ToUpper() == "CREATE")
                            {
                                handler.CreateLawsuit(lawsuit);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                thread.Start();

                new System.Threading.Thread(() =>
                {
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            // A timeout here only ends the wait; the browser is still closed
                            // below, as on normal completion.
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();

                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    running = false;
                }).Start();
            }).Start();
        }
        #endregion
        #region LawsuitPhase
        /// <summary>
        /// Only CREATE triggers CreateLawsuitPhase; other values run no action but still wait on
        /// Main and then close the browser.
        /// </summary>
        public void Execute(Origin source, LawsuitPhase lawsuitPhase)
        {
            
            running = true;

            stopwatch.Start();

            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;

                            if (lawsuitPhase.SyncAction.ToUpper() == "CREATE")
                            {
                                handler.CreateLawsuitPhase(lawsuitPhase);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                thread.Start();

                new System.Threading.Thread(() =>
                {
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();

                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    running = false;
                }).Start();
            }).Start();
        }
        #endregion
        #region LawsuitPhaseProgress
        /// <summary>
        /// As with phases, only CREATE runs, here calling CreateLawsuitPhaseProgress.
        /// </summary>
        public void Execute(Origin source, LawsuitPhaseProgress lawsuitPhaseProgress)
        {

            running = true;

            stopwatch.Start();

            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;

                            if (lawsuitPhaseProgress.SyncAction.ToUpper() == "CREATE")
                            {
                                handler.CreateLawsuitPhaseProgress(lawsuitPhaseProgress);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                thread.Start();

                new System.Threading.Thread(() =>
                {
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();

                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    running = false;
                }).Start();
            }).Start();
        }
        #endregion
        #region LawsuitDemand
        /// <summary>
        /// The same pattern applies; only CREATE runs, calling CreateLawsuitDemand.
        /// </summary>
        public void Execute(Origin source, LawsuitDemand lawsuitDemand)
        {

            running = true;

            stopwatch.Start();

            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            handler.Source = source;

                            if (lawsuitDemand.SyncAction.ToUpper() == "CREATE")
                            {
                                handler.CreateLawsuitDemand(lawsuitDemand);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                thread.Start();

                new System.Threading.Thread(() =>
                {
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();

                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    running = false;
                }).Start();
            }).Start();
        }
        #endregion

        #region FromLocal
        /// <summary>
        /// Creates records from local JSON. The type picks a block element by name from
        /// source.BlockElements: for example, "pedidos" upper-cases to PEDIDOS and selects
        /// CreateLawsuitDemandLocal. The JSON and that block then go to CreateWithLocal.
        /// </summary>
        public void SyncFromLocal(Origin source, string json, string type)
        {

            running = true;

            stopwatch.Start();

            Application.Current.Dispatcher.Invoke(() => handler = Browser.Instance);

            new System.Threading.Thread(() =>
            {
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {

                            handler.Source = source;

                            // Block stays null for an unrecognised type, or when FirstOrDefault
                            // finds no element with that name; CreateWithLocal is still called
                            // with it.
                            BlockElement block = null;

                            if (type.ToUpper() == "ANDAMENTOS")
                            {
                                block = source.BlockElements.Where(be => be.Name == "CreateLawsuitPhaseProgressLocal").FirstOrDefault();
                            }

                            if (type.ToUpper() == "DEPOSITOS")
                            {
                                block = source.BlockElements.Where(be => be.Name == "CreateLawsuitDepositLocal").FirstOrDefault();
                            }

                            if (type.ToUpper() == "PEDIDOS")
                            {
                                block = source.BlockElements.Where(be => be.Name == "CreateLawsuitDemandLocal").FirstOrDefault();
                            }

                            if (type.ToUpper() == "PROCESSOS")
                            {
                                block = source.BlockElements.Where(be => be.Name == "CreateLawsuitLocal").FirstOrDefault();
                            }
                            
                            handler.CreateWithLocal(json, block);
                        });
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: {ex}");
                    }
                });

                thread.Start();

                new System.Threading.Thread(() =>
                {
                    while (handler.Main == null || handler.Main.IsAlive)
                    {
                        if (stopwatch.Elapsed.TotalSeconds > limitTime)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    stopwatch.Stop();
                    stopwatch.Reset();

                    Application.Current.Dispatcher.Invoke(() => handler.Close());

                    running = false;
                }).Start();
            }).Start();
        }
        #endregion

        #region Tools
        /// <summary>
        /// Parses with the pt-BR culture, which reads dates day first, and rewrites them
        /// zero-padded as dd/MM/yyyy. ToString gets no culture, so each "/" becomes the current
        /// culture's date separator. Text that does not parse throws FormatException.
        /// </summary>
        private string convertDate(string value)
        {
            return DateTime.Parse(value, new System.Globalization.CultureInfo("pt-BR")).ToString("dd/MM/yyyy");
        }
        #endregion
    }
}
