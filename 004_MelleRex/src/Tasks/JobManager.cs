/*
 * Drives one workflow each time the base thread calls Execute. The sync string picks one mode, and
 * each step starts a task and then sleeps in two-second steps until that task's Running is false,
 * so tasks run strictly one after another. Publications mode chains input, extraction, grouping of
 * publications by lawsuit number, and output. Lawsuits and Activities push records pending on the
 * web service to every sync configuration, while Local and Demo feed local JSON files or demo
 * runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EvvaVio;
using MelleRex.Models.Items;
using MelleRex.Models.ZFlow;
using MelleRex.Persistence;
using MelleRex.WebService;
using Activity = MelleRex.WebService.Activity;
using File = MelleRex.Models.Items.File;

namespace MelleRex.Tasks
{
    using MelleRex.Models.Process;

    internal class JobManager : ZionFoundation.Threading.Thread
    {
        private Workflow workflow;

        internal Workflow Workflow
        {
            get => workflow;
            set => workflow = value;
        }

        private Input TInput;
        private Extractor TExtractor;
        private MelleRex.Tasks.Output TOutput;
        private Synchronizer TSynchronizer;
        
        private string sync;

        /// <summary>
        /// sync selects which branch Execute runs; a value that matches none of the five branches
        /// makes every tick do nothing.
        /// </summary>
        public JobManager(Workflow workflow, bool execute = true, string sync = "Activities")
        {
            this.workflow = workflow;
            this.sync = sync;
            this.interval = 60000;
            this.TInput = new Input();
            this.TExtractor = new Extractor();
            this.TOutput = new MelleRex.Tasks.Output();
            this.TSynchronizer = new Synchronizer();
            // Registers the folder Input writes to, so a scan of workflow.Folders also walks the
            // files Input saved.
            this.workflow.Folders.Add(new Folder(Basic.SearchResultFolder, true));
            this.Initilize(execute);
            this.workflow.Queue.Start();
        }

        public override void Execute()
        {
            if (tasksIsAlive()) return;
            if (sync == "Local")
            {
                string rootPath = @"C:\Temp\html\";
                var source = workflow.SyncConfigurations[0];
                
                // Each JSON file is synced with the first sync configuration only and is then
                // moved into sincronizados\andamentos, so the next tick does not pick it up again;
                // an empty SyncConfigurations throws at the [0] index.
                Directory.GetFiles(rootPath + @"andamentos", "*.json").ToList().ForEach(file =>
                {
                    string filename = Path.GetFileName(file);
                    TSynchronizer.SyncFromLocal(source, file, "Andamentos");
                    while(TSynchronizer.Running)
                    {
                        Thread.Sleep(2000);
                    }
                    System.IO.File.Move(file, rootPath + @"sincronizados\andamentos\" + filename);
                });
            }

            if (sync == "Demo")
            {
                workflow.OutputConfigurations.ForEach(source =>
                {
                    TOutput.Execute(source);
                    while(TOutput.Running)
                    {
                        Thread.Sleep(2000);
                    }
                });                
            }

            if (sync == "Publications")
            {
                workflow.InputConfigurations.ForEach(source =>
                {
                    TInput.Execute(source);
                    while(TInput.Running)
                    {
                        Thread.Sleep(2000);
                    }
                });

                // Extractor.Execute rethrows after marking a file ERROR, so a failing file ends
                // this ForEach before Clear runs and the exception propagates out of Execute.
                List<File> filesExtractor = workflow.Queues.Extraction;
                if (filesExtractor.Count > 0)
                {
                    filesExtractor.ForEach(file =>
                    {
                        TExtractor.Execute(file, workflow.Blueprints);
                    });

                    filesExtractor.Clear();
                }

                // Holds the files to send to output: every file without a lawsuit number, plus the
                // first file seen for each number. Later files with the same number are folded
                // into that first one. Example: files A (no number) and B and C (both number n)
                // give [A, B]; B's ConteudoCompleto fields become their old value, then <hr>, then
                // C's PublicationContent.
                List<File> filesIntegration = new List<File>();
                foreach (File file in workflow.Queues.Integration)
                {
                    if (string.IsNullOrEmpty(file.LawsuitNumber))
                    {
                        filesIntegration.Add(file);
                    }
                    else
                    {
                        File groupped = filesIntegration.Where(f => f.LawsuitNumber == file.LawsuitNumber).FirstOrDefault();
                        if (groupped != null)
                        {
                            groupped.METAObject.Pages.ForEach(page =>
                            {
                                // Every page's ConteudoCompleto element gets the text appended,
                                // not only the first page's.
                                page.SearchElements.ToList().ForEach(element =>
                                {
                                    if (element.Name == "ConteudoCompleto")
                                    {
                                        element.Value = $"{element.Value}<hr>{file.PublicationContent}";
                                    }
                                });
                            });

                            groupped.METAObject.Save(groupped.META);

                            // The absorbed file's own metadata is saved as GROUPED and it stays
                            // out of filesIntegration, so output never sends it separately.
                            file.METAObject.Status = "GROUPED";
                            file.METAObject.Save(file.META);
                            file.Status = "INTEGRATED";
                        }
                        else
                        {
                            filesIntegration.Add(file);
                        }
                    }
                }

                if (filesIntegration.Count > 0)
                {
                    // Runs output once per configuration per file, one run at a time: two
                    // configurations and three files make six sequential runs, each waiting on
                    // TOutput.Running.
                    workflow.OutputConfigurations.ForEach(source =>
                    {
                        filesIntegration.ForEach(file =>
                        {
                            TOutput.Execute(source, file);
                            while(TOutput.Running)
                            {
                                Thread.Sleep(2000);
                            }
                        });
                    });
                }
            }

            if(sync == "Lawsuits")
            {
                List<MelleRex.Models.ZFlow.Lawsuit> lawsuitsToSync = new MelleRex.WebService.Lawsuit().LawsuitsToSync();
                if (lawsuitsToSync.Count > 0)
                {
                    workflow.SyncConfigurations.ForEach(source =>
                    {
                        int count = 1;
                        lawsuitsToSync.ForEach(lawsuit =>
                        {
                            TSynchronizer.Execute(source, lawsuit);
                            while(TSynchronizer.Running)
                            {
                                Thread.Sleep(2000);
                            }
                            count++;
                        });
                    });
                }
                // A phase's ParentLink is its lawsuit's link, so phases, their progress entries and
                // the demands follow the lawsuits.
                syncEach(new MelleRex.WebService.LawsuitPhase().LawsuitPhasesToSync(), TSynchronizer.Execute);
                syncEach(new MelleRex.WebService.LawsuitPhaseProgress().LawsuitPhaseProgressToSync(), TSynchronizer.Execute);
                syncEach(new MelleRex.WebService.LawsuitDemand().LawsuitDemandsToSync(), TSynchronizer.Execute);
            }

            if (sync == "Activities")
            {
                List<MelleRex.Models.ZFlow.Activity> activitiesToSync = new Activity().ActivityToSync();
                int count = 1;
                if (activitiesToSync.Count > 0)
                {
                    workflow.SyncConfigurations.ForEach(source =>
                    {
                        activitiesToSync.ForEach(activity =>
                        {
                            TSynchronizer.Execute(source, activity);
                            while(TSynchronizer.Running)
                            {
                                Thread.Sleep(2000);
                            }
                            count++;
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Runs execute for every item against every sync configuration, with configurations in the
        /// outer loop, and waits only on TSynchronizer.Running after each call, so the delegate
        /// must start synchronizer work for the wait to hold. When TSynchronizer.Execute is passed
        /// as a method group, T picks the overload.
        /// </summary>
        private void syncEach<T>(List<T> items, System.Action<MelleRex.Models.Source.Origin, T> execute)
        {
            workflow.SyncConfigurations.ForEach(source => items.ForEach(item =>
            {
                execute(source, item);
                while (TSynchronizer.Running)
                {
                    Thread.Sleep(2000);
                }
            }));
        }

        /// <summary>
        /// If any of the four tasks is still working, Execute returns at once, so a tick never
        /// starts new work on top of a run in progress.
        /// </summary>
        private bool tasksIsAlive()
        {
            return TInput.Running || TExtractor.Running || TOutput.Running || TSynchronizer.Running;
        }
    }
}
