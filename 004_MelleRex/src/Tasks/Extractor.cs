/*
 * Turns one file's OCR pages into a metadata document of typed output pages, using the first
 * blueprint that matches each page, and saves it to the file's META path with status INTEGRATION.
 * Execute runs on the calling thread, and Running is true only while it runs. Any exception marks
 * the file ERROR and is rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelleRex.Models.Items;
using MelleRex.Models.Process;
using BrireRex.Binder.Output;
using BrireRex.Binder.OCR;
using ZionFoundation.Threading;
using MelleRex.Handlers;
using MelleRex.Persistence;
using System.IO;
using System.Windows;
using System.Web.Script.Serialization;
using System.Text.Json;
using Newtonsoft.Json;
using MelleRex.WebService;
using File = MelleRex.Models.Items.File;


namespace MelleRex.Tasks
{
    internal class Extractor
    {
        private bool running;
        public bool Running => running;

        /// <summary>
        /// The analyzer is created once and reused for every page and file this instance handles.
        /// </summary>
        private EvvaVio.Analyzer extractor;

        public Extractor()
        {
            running = false;
            extractor = new EvvaVio.Analyzer();
        }

        public void Execute(File file, List<SelreFen.Schematics> blueprints)
        {
            running = true;
            int count = 1;
            try
            {
                using (BrireRex.Binder.OCR.Document ocr = new BrireRex.Binder.OCR.Document(file.OCR))
                using (BrireRex.Binder.Output.Document metadata = new BrireRex.Binder.Output.Document())
                {
                    // One-based position of the current OCR page; after a page is handled, the
                    // number of output pages must equal it.
                    int index = 1;

                    ocr.Pages.ForEach(page =>
                    {
                        // Blueprints are tried in list order and the first non-null result wins,
                        // so earlier blueprints take priority when several would match.
                        foreach (SelreFen.Schematics blueprint in blueprints)
                        {
                            BrireRex.Binder.Output.Page subitem = extractor.Apply(blueprint, page);
                            if (subitem == null) continue;

                            metadata.Pages.Add(subitem);
                            break;
                        }

                        // Detects a page that no blueprint matched: it added no output page, so there
                        // are fewer output pages than this page's number in the sequence.
                        if (metadata.Pages.Count < index)
                        {
                            BrireRex.Binder.Output.Page subitem = new BrireRex.Binder.Output.Page()
                            {
                                Index = page.Index,
                                Type = "UNKWON"
                            };

                            metadata.Pages.Add(subitem);
                        }

                        // Output pages are renumbered 1..n by position, overwriting the Index
                        // copied from the OCR page for an unmatched page.
                        metadata.Pages.Last().Index = index;
                        index++;
                        count += metadata.Pages.Count();
                    });

                    metadata.Status = "INTEGRATION";
                    metadata.Save(file.META);
                }

                file.Status = "INTEGRATION";
            }
            catch (Exception)
            {
                // A file that cannot be read or written is marked ERROR, so it leaves the
                // extraction queue instead of failing every later tick.
                file.Status = "ERROR";
                throw;
            }
            finally
            {
                running = false;
            }
        }
    }
}
