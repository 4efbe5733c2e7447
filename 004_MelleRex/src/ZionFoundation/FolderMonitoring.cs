using System.IO;

namespace ZionFoundation.GlobalTasks
{
    /// <summary>
    /// Watches a folder and calls the handler for every file or folder created in it.
    /// </summary>
    public class FolderMonitoring
    {
        private readonly FileSystemWatcher watcher;

        public FolderMonitoring(string path, FileSystemEventHandler handler)
        {
            watcher = new FileSystemWatcher(path);
            watcher.Created += handler;
        }

        public void Initilize(bool execute)
        {
            watcher.EnableRaisingEvents = execute;
        }
    }
}
