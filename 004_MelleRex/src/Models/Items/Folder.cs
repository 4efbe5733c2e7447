/*
 * Wraps a directory on disk as a component tree and keeps that tree in step with the disk. The
 * constructor sets the ignore list and the monitoring flag, creates a FolderMonitoring watcher and
 * then loads the folder's content. Every subfolder found here is built as another Folder with the
 * same flag, so each one gets its own watcher and loads its own children. Watcher events append
 * newly seen files. The Files and Folders getters rescan the directory and add any entries that
 * neasted does not yet hold, then return sorted copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZionFoundation.Components;
using ZionFoundation.GlobalTasks;

namespace MelleRex.Models.Items
{
    internal class Folder : ZionFoundation.Components.Folder
    {
        /// <summary>
        /// Created for every Folder, but Initilize is called only when Monitor is true, so an
        /// unmonitored folder still holds an instance that was never initialised.
        /// </summary>
        private FolderMonitoring FolderMonitor;

        private void StartMonitoring()
        {
            FolderMonitor = new FolderMonitoring(FullPath, Monitor_Trigger);
            if (Monitor)
                FolderMonitor.Initilize(true);
        }

        /// <summary>
        /// Handles watcher events. FileInfo.Extension includes the dot, so a change to "notes.xml"
        /// gives ".xml" and is dropped. The match against the list is case-sensitive, so ".XML" is
        /// not ignored. Unlike LoadFiles, this check ignores every ".db" file, not only Thumbs.db.
        /// </summary>
        public override void Monitor_Trigger(object sender, FileSystemEventArgs e)
        {
            FileInfo fileInfo = new FileInfo(e.FullPath);

            if (ExtensionsToIgnore.Contains(fileInfo.Extension))
                return;

            // File.Exists returns false for directories and for paths that no longer exist, such
            // as after a delete event, so only existing files reach Build from here.
            if (System.IO.File.Exists(e.FullPath))
                Append(Build(e.FullPath, Monitor));
        }

        /// <summary>
        /// Picks the item type from the path's attributes: a directory becomes a nested Folder with
        /// the given monitor flag, and anything else becomes an item File. GetAttributes throws if
        /// the path does not exist, so callers must pass an existing path.
        /// </summary>
        public IComponent Build(string path, bool monitor = true)
        {
            FileAttributes attributes = System.IO.File.GetAttributes(path);
            if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                return new Folder(path, monitor);
            else
                return new File(path);
        }

        /// <summary>
        /// Lists only the top-level files of FullPath and skips names ending in .xml, .ztd, .vrf,
        /// .~tmp or Thumbs.db. EndsWith is case-sensitive and only Thumbs.db is matched among .db
        /// files, so "A.XML" and "data.db" are both kept.
        /// </summary>
        override public List<IComponent> LoadFiles()
        {
            var components = new List<IComponent>();
            Directory.GetFiles(FullPath).ToList().ForEach(x => {
                if (!x.EndsWith(".xml") && !x.EndsWith(".ztd") && !x.EndsWith(".vrf") && !x.EndsWith("Thumbs.db") && !x.EndsWith(".~tmp"))
                    components.Add(new File(x));
            });
            return components;
        }

        /// <summary>
        /// Builds one Folder for each immediate subdirectory and passes along this folder's Monitor
        /// flag; each of those constructors in turn starts its own watcher and loads its own
        /// content.
        /// </summary>
        override public List<IComponent> LoadFolders()
        {
            var components = new List<IComponent>();
            Directory.GetDirectories(FullPath).ToList().ForEach(x => {
                components.Add(new Folder(x, Monitor));
            });
            return components;
        }

        /// <summary>
        /// Monitor is set before StartMonitoring, which reads it to decide whether to initialise
        /// the watcher, and LoadContent runs last, after all fields are set. Status mirrors the
        /// flag as "1" or "0".
        /// </summary>
        public Folder(string path, bool monitor = true) : base(path, monitor)
        {
            Status = monitor == true ? "1" : "0";
            Monitor = monitor;
            ExtensionsToIgnore = new string[] { ".xml", ".ztd", ".vrf", ".db", ".~tmp" };
            StartMonitoring();
            LoadContent();
        }

        /// <summary>
        /// Rescans the disk on every read. It then returns a new list, sorted by Name, of the
        /// children whose type differs from this folder's runtime type, so changing the returned
        /// list does not touch neasted.
        /// </summary>
        public List<File> Files
        {
            get
            {
                if (neasted == null)
                    neasted = new List<IComponent>();

                CheckFiles();
                return neasted.ToList().Where(item => item.GetType() != GetType()).Select(item => (File)item).OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Follows the same pattern as Files for children of this folder's exact runtime type. The
        /// read can construct new subfolders through CheckFolders, and those start their own
        /// watchers.
        /// </summary>
        public List<Folder> Folders
        {
            get
            {
                if (neasted == null)
                    neasted = new List<IComponent>();

                CheckFolders();
                return neasted.ToList().Where(item => item.GetType() == GetType()).Select(item => (Folder)item).OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Adds a File for each qualifying disk file whose FullPath does not exactly match one
        /// already held. Entries for files deleted from disk are kept. Example: neasted holds a.txt
        /// and the disk has a.txt, b.xml and c.pdf, so only c.pdf is added.
        /// </summary>
        private void CheckFiles()
        {
            List<File> existingFiles = neasted.ToList().Where(child => child.GetType() != this.GetType()).Select(s => (File)s).ToList();
            Directory.GetFiles(FullPath).ToList().ForEach(x => 
            {
                if (!x.EndsWith(".xml") && !x.EndsWith(".ztd") && !x.EndsWith(".vrf") && !x.EndsWith("Thumbs.db") && !x.EndsWith(".~tmp"))
                {
                    // The comparison is an exact string comparison, so the same file written with
                    // a different path form would be added a second time.
                    if (existingFiles.Where(p => p.FullPath == x).Count() == 0)
                    {
                        neasted.Add(new File(x));
                    }
                }
            });
        }

        /// <summary>
        /// Adds a new Folder for each subdirectory whose exact path is not yet held. Existing
        /// entries, including those for directories removed from disk, are left as they are.
        /// </summary>
        private void CheckFolders()
        {
            List<Folder> existingFolders = neasted.Where(child => child.GetType() == this.GetType()).Select(s => (Folder)s).ToList();
            Directory.GetDirectories(FullPath).ToList().ForEach(x =>
            {
                if (existingFolders.Where(p => p.FullPath == x).Count() == 0)
                {
                    neasted.Add(new Folder(x, Monitor));
                }
            });
        }

    }
}
