// Stand-in for SharePoint CSOM's List, Folder, File and their collections (Microsoft.SharePoint.Client):
// a list is a folder under the site's local folder, a SharePoint folder is a subfolder, a file a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint.Client {
    /// <summary>
    /// Collections list the local folder's subfolders or files, sorted by path, only when
    /// refreshed, so enumerating one before ExecuteQuery throws; this stub throws
    /// InvalidOperationException where CSOM throws its own not-initialized exception.
    /// </summary>
    public abstract class ClientObjectCollection<T> : ClientObject, IEnumerable<T> {
        protected List<T> items;
        internal ClientObjectCollection(ClientContext context) : base(context) { }
        public IEnumerator<T> GetEnumerator() {
            if (items == null) throw new InvalidOperationException("The collection has not been initialized: Load it and call ExecuteQuery first.");
            return items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ListCollection : ClientObjectCollection<List> {
        internal ListCollection(ClientContext context) : base(context) { }
        internal override void Refresh() {
            items = Directory.GetDirectories(Context.LocalPath(Context.SitePath)).OrderBy(d => d)
                .Select(d => new List(Context, Path.GetFileName(d))).ToList();
        }
    }

    public class List : ClientObject {
        internal List(ClientContext context, string title) : base(context) {
            Title = title;
            // The root folder's path is built from the title, whereas in SharePoint a list's URL
            // can differ from its title.
            RootFolder = new Folder(context, context.SitePath + "/" + title);
        }
        public string Title { get; }
        public Folder RootFolder { get; }
        internal override void Refresh() { }
    }

    public class Folder : ClientObject {
        private FolderCollection folders;
        private FileCollection files;
        internal Folder(ClientContext context, string serverRelativeUrl) : base(context) { ServerRelativeUrl = serverRelativeUrl; }
        public string ServerRelativeUrl { get; }
        public string Name => ServerRelativeUrl.Substring(ServerRelativeUrl.LastIndexOf('/') + 1);
        public FolderCollection Folders => folders ?? (folders = new FolderCollection(Context, this));
        public FileCollection Files => files ?? (files = new FileCollection(Context, this));
        internal string LocalPath => Context.LocalPath(ServerRelativeUrl);
        /// <summary>
        /// Does nothing, as this stub has no folder properties to save.
        /// </summary>
        public void Update() { }
        internal override void Refresh() {
            if (!Directory.Exists(LocalPath)) throw new DirectoryNotFoundException("No folder at " + ServerRelativeUrl);
        }
    }

    public class FolderCollection : ClientObjectCollection<Folder> {
        private readonly Folder parent;
        internal FolderCollection(ClientContext context, Folder parent) : base(context) { this.parent = parent; }
        public Folder Add(string url) {
            var folder = new Folder(Context, parent.ServerRelativeUrl + "/" + url);
            Context.QueueWrite(() => Directory.CreateDirectory(folder.LocalPath));
            return folder;
        }
        internal override void Refresh() {
            items = Directory.GetDirectories(parent.LocalPath).OrderBy(d => d)
                .Select(d => new Folder(Context, parent.ServerRelativeUrl + "/" + Path.GetFileName(d))).ToList();
        }
    }

    public class File : ClientObject {
        internal File(ClientContext context, string serverRelativeUrl) : base(context) { ServerRelativeUrl = serverRelativeUrl; }
        public string ServerRelativeUrl { get; }
        public string Name => ServerRelativeUrl.Substring(ServerRelativeUrl.LastIndexOf('/') + 1);
        public long Length { get; private set; }
        internal override void Refresh() { Length = new FileInfo(Context.LocalPath(ServerRelativeUrl)).Length; }

        public static FileInformation OpenBinaryDirect(ClientContext context, string serverRelativeUrl) {
            return new FileInformation(new MemoryStream(System.IO.File.ReadAllBytes(context.LocalPath(serverRelativeUrl))));
        }
    }

    public class FileCollection : ClientObjectCollection<File> {
        private readonly Folder parent;
        internal FileCollection(ClientContext context, Folder parent) : base(context) { this.parent = parent; }
        public File Add(FileCreationInformation parameters) {
            var file = new File(Context, parent.ServerRelativeUrl + "/" + parameters.Url);
            var content = new MemoryStream();
            parameters.ContentStream.CopyTo(content);
            // WriteAllBytes replaces an existing file, while CSOM's Files.Add fails on one unless
            // Overwrite is set, which this stub's FileCreationInformation lacks.
            Context.QueueWrite(() => System.IO.File.WriteAllBytes(Context.LocalPath(file.ServerRelativeUrl), content.ToArray()));
            return file;
        }
        internal override void Refresh() {
            items = Directory.GetFiles(parent.LocalPath).OrderBy(f => f)
                .Select(f => new File(Context, parent.ServerRelativeUrl + "/" + Path.GetFileName(f))).ToList();
        }
    }

    public class FileCreationInformation {
        public Stream ContentStream { get; set; }
        public string Url { get; set; }
    }

    public class FileInformation {
        internal FileInformation(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
    }
}
