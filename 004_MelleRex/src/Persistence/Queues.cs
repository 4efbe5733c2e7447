/*
 * Keeps an in-memory list of queued files and exposes it filtered by status. Every read of Files
 * first drops entries whose file is gone from disk and disposes integrated ones. The status views
 * all read Files, so each of them triggers that cleanup and returns a fresh list.
 */
using System.Collections.Generic;
using System.Linq;
using MelleRex.Models.Items;

namespace MelleRex.Persistence
{
    public class Queues
    {
        private List<File> files;
        internal List<File> Files
        {
            get
            {
                if (files == null)
                    files = new List<File>();

                // Pruning runs on every get, so the list can shrink between two reads without any
                // caller removing items.
                files.RemoveAll(file => !System.IO.File.Exists(file.FullPath));

                // The Disposed check keeps repeat reads from disposing the same file again;
                // disposed files stay in the list.
                files.Where(file => file.Status == Basic.INTEGRATED && !file.Disposed).ToList().ForEach(file =>
                {
                    file.Dispose();
                });

                return files;
            }
        }

        private List<File> extraction;
        internal List<File> Extraction
        {
            get
            {
                if (Files == null)
                    return null;

                extraction = Files
                    .Where(x => x.Status == Basic.EXTRACTION)
                    .ToList();

                return extraction;
            }
        }

        private List<File> exportation;
        internal List<File> Integration
        {
            get
            {
                if (Files == null)
                    return null;

                exportation = Files
                    .Where(x => x.Status == Basic.INTEGRATION)
                    .ToList();

                return exportation;
            }
        }

        private File exportated;
        internal File Integrated
        {
            get
            {
                if (Files == null)
                    return null;

                // Returns only the first integrated file, or null when there is none.
                exportated = Files.Where(x => x.Status == Basic.INTEGRATED).FirstOrDefault();

                return exportated;
            }
        }
    }
}
