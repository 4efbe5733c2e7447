/*
 * Collects every file found in the workflow's folder tree into the workflow's file queue. Each
 * Execute walks the folders depth-first, handling subfolders before a folder's own files. A file
 * is added only if List.Contains does not already find it, so repeated scans add no duplicates,
 * and a null file list is skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ZionFoundation.Threading;
using MelleRex.Handlers;
using MelleRex.Models.Items;
using MelleRex.Models.Process;


namespace MelleRex.Tasks
{
    internal class Queue : Thread
    {
        Workflow roadmap;

        public Queue(Workflow roadmap)
        {
            this.roadmap = roadmap;
            base.Initilize(true);
        }

        public override void Execute()
        {
            base.Execute();
            LookInsideFolders(roadmap.Folders);

        }

        private void LookInsideFolders(List<Folder> folders)
        {
            folders.ForEach(folder => 
            {
                LookInsideFolders(folder.Folders);
                ManageQueues(folder.Files);
            });
        }


        private void ManageQueues(List<File> files)
        {
            files?.ForEach(file =>
            {
                if (!roadmap.Queues.Files.Contains(file))
                    roadmap.Queues.Files.Add(file);
            });
        }
    }
}
