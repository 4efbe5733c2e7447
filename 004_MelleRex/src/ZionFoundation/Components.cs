using System.Collections.Generic;
using System.IO;

namespace ZionFoundation.Components
{
    /// <summary>
    /// A node of a folder tree: a Folder or a File.
    /// </summary>
    public interface IComponent
    {
        string FullPath { get; }
    }

    /// <summary>
    /// A folder and the components inside it; subclasses decide which files and folders it holds.
    /// </summary>
    public abstract class Folder : IComponent
    {
        protected List<IComponent> neasted;

        public string FullPath { get; }
        public string Name => Path.GetFileName(FullPath.TrimEnd('\\', '/'));
        public string Status { get; set; }
        public bool Monitor { get; set; }
        public string[] ExtensionsToIgnore { get; set; }

        protected Folder(string path, bool monitor)
        {
            FullPath = path;
            Monitor = monitor;
        }

        public void Append(IComponent component)
        {
            if (neasted == null) neasted = new List<IComponent>();
            neasted.Add(component);
        }

        /// <summary>
        /// Replaces the held components with the subfolders and files found on disk.
        /// </summary>
        public void LoadContent()
        {
            var components = LoadFolders();
            components.AddRange(LoadFiles());
            neasted = components;
        }

        public abstract void Monitor_Trigger(object sender, FileSystemEventArgs e);
        public abstract List<IComponent> LoadFiles();
        public abstract List<IComponent> LoadFolders();
    }

    /// <summary>
    /// A file of a folder tree. Name is the file name without its extension.
    /// </summary>
    public class File : IComponent
    {
        public string FullPath { get; }
        public string Directory => Path.GetDirectoryName(FullPath);
        public string Name => Path.GetFileNameWithoutExtension(FullPath);
        public string Status { get; set; }

        public File(string path)
        {
            FullPath = path;
        }

        /// <summary>
        /// Moves the file into folder. The component keeps its old path, so it drops out of the
        /// queues, which hold only files that exist.
        /// </summary>
        public void Move(string folder)
        {
            System.IO.File.Move(FullPath, Path.Combine(folder, Path.GetFileName(FullPath)));
        }

        public void Dispose()
        {
        }
    }
}
