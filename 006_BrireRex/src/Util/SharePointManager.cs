/*
 * Wraps a SharePoint ClientContext for one site at a time. ConnectToSharePointOnline must run
 * first, because every other member uses the context it creates. Lists are found by title, and
 * folders are walked segment by segment from a list's root folder, with BuildFolder also creating
 * the missing ones. Files are uploaded under a name made unique within their folder, or downloaded
 * to a local directory. Each step loads what it reads and calls ExecuteQuery, since client objects
 * carry no data until a query has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SharePoint.Client;
using System.Security;
using System.IO;

namespace BrireRex.Util {
    public class SharePointManager {

        private ClientContext context;
        private Site site;

        /// <summary>
        /// Read at each connection, so new values apply from the next ConnectToSharePointOnline
        /// call.
        /// </summary>
        public string UserName;

        public string UserPassword;

        public SharePointManager(string userName, string userPassword) {
            UserName = userName;
            UserPassword = userPassword;
        }

        public void ConnectToSharePointOnline(string siteUrl) {

            try {

                if (context != null) context.Dispose();

                context = new ClientContext(siteUrl);

                SecureString securePassword = new SecureString();

                // SharePointOnlineCredentials takes a SecureString, so the password is copied into
                // one character by character.
                UserPassword.ToList().ForEach(securePassword.AppendChar);

                context.Credentials = new SharePointOnlineCredentials(UserName, securePassword);

                // Loading the site forces a round trip, so a wrong URL or rejected credentials
                // surface here as an exception, which is rethrown to the caller.
                site = context.Site;
                context.Load(site);
                context.ExecuteQuery();

                Console.ForegroundColor = ConsoleColor.Green;

                Console.WriteLine("Connected to " + siteUrl);

            }
            catch (Exception) {
                throw;
            }
        }

        private void CreateFolder(Folder RootFolder, string FolderName) {
            context.Load(RootFolder.Folders);
            RootFolder.Folders.Add(FolderName);
            RootFolder.Update();
            context.ExecuteQuery();
        }

        /// <summary>
        /// Fills Folders so that the in-memory lookups in GetFolder and BuildFolder see the current
        /// children.
        /// </summary>
        private void LoadFolders(Folder RootFolder) {
            context.Load(RootFolder.Folders);
            context.ExecuteQuery();
        }

        public List<List> GetCollections() {
            context.Load(context.Web.Lists);
            context.ExecuteQuery();

            return context.Web.Lists.ToList();
        }

        public List GetCollection(string title) {

            context.Load(context.Web.Lists);
            context.ExecuteQuery();

            // The lists are filtered in memory by exact title; the result is null when no title
            // matches.
            return context.Web.Lists.ToList().Where(item => item.Title == title).FirstOrDefault();
        }

        /// <summary>
        /// Returns the deepest folder reached on a slash-separated path: for A/B/C where only A/B
        /// exist it returns B, and it returns null when the first segment is not a root folder.
        /// </summary>
        public Folder GetFolder(List list, string folder) {

            List<string> paths = folder.Split('/').ToList();
            Folder cwd = null;

            foreach (var path in paths) {

                if (cwd == null) {
                    context.Load(list.RootFolder.Folders);
                    context.ExecuteQuery();

                    // The first segment must equal a root folder's name exactly; only deeper
                    // segments accept a prefix match.
                    cwd = list.RootFolder.Folders.Where(f => f.Name == path).FirstOrDefault();

                    if (cwd == null) break;

                    LoadFolders(cwd);
                } else {

                    Folder folder_ = null;
                    cwd.Folders.ToList().ForEach(f => { if (f.Name == path) folder_ = f; });

                    // Names are compared as written, not as patterns; the folder of that exact name comes first.
                    Folder nextPath = cwd.Folders.Where(f => f.Name == path || f.Name.StartsWith(path)).OrderBy(f => f.Name != path).FirstOrDefault();

                    if (nextPath != null) {
                        cwd = nextPath;
                        LoadFolders(cwd);
                    } else {
                        break;
                    }
                }
            }

            return cwd;
        }
        
        /// <summary>
        /// Works like GetFolder but creates each missing segment, then returns the folder for the
        /// last segment.
        /// </summary>
        public Folder BuildFolder(List list, string folder) {

            List<string> paths = folder.Split('/').ToList();
            Folder cwd = null;

            for (int level = 0; level < paths.Count; level++) {

                char[] trimChars = new char[]{ ',', '.', ' ', '#', '%', '*', ':', '<', '>' , '?','/', '|'};

                // Trailing commas, dots, spaces and the other listed characters are cut off, so
                // "Docs. " becomes Docs.
                var path = paths[level].TrimEnd(trimChars);

                if (cwd == null) {
                    context.Load(list.RootFolder.Folders);
                    context.ExecuteQuery();

                    cwd = list.RootFolder.Folders.Where(f => f.Name == path).FirstOrDefault();

                    // A first folder missing from the list root is created, and the same segment is tried again.
                    if (cwd == null) {
                        CreateFolder(list.RootFolder, path);
                        level--;
                        continue;
                    }

                    LoadFolders(cwd);
                } else {

                    // Because a prefix match counts, a segment Rep descends into an existing
                    // Reports folder instead of creating Rep.
                    Folder nextPath = cwd.Folders.Where(f => f.Name == path || f.Name.StartsWith(path)).OrderBy(f => f.Name != path).FirstOrDefault();

                    if (nextPath != null) {
                        cwd = nextPath;
                        LoadFolders(cwd);
                    } else {

                        string folderName = path;

                        if (paths.Last() == path)  {
                            folderName = path;
                        }

                        CreateFolder(cwd, folderName);
                        LoadFolders(cwd);

                        // Stepping back one level lets the next pass find the new folder through
                        // the reloaded Folders.
                        level--;
                    }
                }
            }

            return cwd;
        }

        public Microsoft.SharePoint.Client.File UploadFile(Folder folder, string fileName, string path) {

            try {

                context.Load(folder.Files);
                context.ExecuteQuery();

                // Characters other than ASCII letters, digits, dot, underscore and space are
                // dropped, so a-b#c.pdf becomes abc.pdf.
                fileName = Regex.Replace(fileName, "[^0-9a-zA-Z._ ]", string.Empty);
                string onlyFileName = Path.GetFileNameWithoutExtension(fileName);

                string uploadedFileExtension = Path.GetExtension(fileName);

                int count = 1;
                string newFileName = onlyFileName;

                // A name that is taken gets " (1)", " (2)" and so on before the extension, checked
                // against the files loaded above.
                while (folder.Files.Where(f => f.Name == newFileName + uploadedFileExtension).Count() > 0) {
                    newFileName = onlyFileName + string.Format(" ({0})", count);
                    count++;
                }

                newFileName = newFileName + uploadedFileExtension;

                byte[] bytes = null;

                // path is read as a local file when one exists there; otherwise the string itself
                // is decoded as Base64 content.
                if (System.IO.File.Exists(path)) {
                    bytes = System.IO.File.ReadAllBytes(path);
                } else {
                    bytes = Convert.FromBase64String(path);
                }

                FileCreationInformation fileCreationInformation = new FileCreationInformation();
                fileCreationInformation.ContentStream = new MemoryStream(bytes);
                fileCreationInformation.Url = newFileName;
                Microsoft.SharePoint.Client.File uploadFile = folder.Files.Add(fileCreationInformation);

                context.Load(uploadFile);
                context.ExecuteQuery();

                return uploadFile;
            }
            catch (Exception) {
                // Any failure, including a string that is neither a file nor valid Base64, gives
                // null instead of an exception.
                return null;                
            }
        }

        public string DownloadFile(Folder folder, string name, string downloadTo = "./") {

            try {

                context.Load(folder.Files);
                context.ExecuteQuery();

                // The match is by exact name; if no file matches, file is null and the method ends
                // in the catch below, returning an empty string.
                var file = folder.Files.Where(f => f.Name == name).FirstOrDefault();

                Console.ForegroundColor = ConsoleColor.Yellow;

                Console.WriteLine(file.ServerRelativeUrl);

                FileInformation fileInformation = Microsoft.SharePoint.Client.File.OpenBinaryDirect(context, file.ServerRelativeUrl);

                string finalPath = System.IO.Path.Combine(downloadTo, file.Name);
                using (var fileStream = System.IO.File.Create(finalPath)) {
                    fileInformation.Stream.CopyTo(fileStream);
                }

                return finalPath;
            }
            catch  {
                return string.Empty;
            }
        }
    }
}
