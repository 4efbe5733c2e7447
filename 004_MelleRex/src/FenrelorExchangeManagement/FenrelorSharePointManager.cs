/*
 * Wraps a SharePoint Online client context to find lists, walk or create folder paths, and upload
 * and download files. ConnectToSharePointOnline must run first: it creates the shared context that
 * every other method loads through, and calling it again disposes the old context and replaces it.
 * Folder helpers load a folder's subfolders right after choosing it, so the next path segment can
 * be matched in memory. GetFolder and BuildFolder take a list from GetCollection and a
 * slash-separated path, and the folder they return can be passed to UploadFile or DownloadFile.
 */
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace MelleRex.FenrelorExchangeManagement
{
    class FenrelorSharePointManager
    {
        /// <summary>
        /// Shared by every method and null until ConnectToSharePointOnline runs.
        /// </summary>
        ClientContext context;
        Site site;
        /// <summary>
        /// The credentials are read only when connecting, so a change takes effect on the next
        /// ConnectToSharePointOnline call.
        /// </summary>
        public string UserName;
        public string UserPassword;

        public FenrelorSharePointManager(string userName, string userPassword)
        {
            this.UserName = userName;
            this.UserPassword = userPassword;
        }

        public void ConnectToSharePointOnline(string siteUrl)
        {
            try
            {
                // A reconnect, for example to another site, disposes the previous context first,
                // so only one is held at a time.
                if (context != null)
                    context.Dispose();

                context = new ClientContext(siteUrl);
                SecureString sS = new SecureString();
                // The plain password is copied character by character into the SecureString that
                // the credentials require.
                this.UserPassword.ToList().ForEach(sS.AppendChar);

                context.Credentials = new SharePointOnlineCredentials(UserName, sS);
                site = context.Site;

                // Loading the site and executing the query makes a round trip, so bad credentials
                // or a bad URL throw here, before the success message.
                context.Load(site);
                context.ExecuteQuery();

                // The console colour stays green after this write.
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Connected to " + siteUrl);
            }
            catch (Exception)
            {
                throw;
            }
        }

        void CreateFolder(Folder RootFolder, string FolderName)
        {
            // BuildFolder reloads the subfolders after this call so that the new folder can be
            // found.
            context.Load(RootFolder.Folders);
            RootFolder.Folders.Add(FolderName);
            RootFolder.Update();
            context.ExecuteQuery();
        }

        void LoadFolders(Folder RootFolder)
        {
            // Fills RootFolder.Folders from the server, so later lookups on it run in memory
            // without another query.
            context.Load(RootFolder.Folders);
            context.ExecuteQuery();
        }

        public List<List> GetCollections()
        {
            // Every list of the context's web is loaded in one query, and nothing is filtered on
            // the server.
            context.Load(context.Web.Lists);
            context.ExecuteQuery();

            return context.Web.Lists.ToList();
        }

        public List GetCollection(string title)
        {
            context.Load(context.Web.Lists);
            context.ExecuteQuery();

            // Title is matched exactly, case included. With no match the result is null, and when
            // several lists share the title the first wins.
            return context.Web.Lists.ToList().Where(item => item.Title == title).FirstOrDefault();
        }

        /// <summary>
        /// Each path segment is compared as written with folder names. The walk stops
        /// at the first segment that matches nothing and returns the deepest folder found so far,
        /// which is not necessarily the full path, or the list's root folder when even the first
        /// segment matches nothing.
        /// </summary>
        public Folder GetFolder(List list, string folder)
        {
            // A path such as "A/B/C" gives three segments. A trailing slash leaves an empty last
            // segment; deeper than the first level, it matches any subfolder as a prefix, so the
            // first subfolder is chosen.
            List<string> directories = folder.Split('/').ToList();
            Folder parentFolder = null;

            foreach (string directory in directories)
            {
                if (parentFolder == null)
                {
                    // The root folder itself is loaded because it is the return value when the
                    // first segment is not found.
                    context.Load(list.RootFolder);
                    context.Load(list.RootFolder.Folders);
                    context.ExecuteQuery();

                    // Only the first segment is matched by exact name alone; deeper segments also
                    // match by name prefix. If nothing matches here, the walk ends at the list's
                    // root folder.
                    parentFolder = list.RootFolder.Folders.Where(f =>
                    {
                        return f.Name == directory;
                    }).FirstOrDefault();
                    if (parentFolder == null)
                        return list.RootFolder;
                    // Loading the match's subfolders here lets the next segment be searched in
                    // memory.
                    LoadFolders(parentFolder);
                    continue;
                }

                Folder selectedFolder = null;
                parentFolder.Folders.ToList().ForEach(f =>
                {
                    if (f.Name == directory)
                        selectedFolder = f;
                });

                // When several folders match, the one of that exact name wins, else the first. Because
                // of the prefix test, a segment "12" still matches a folder "123" when no "12" exists.
                var folderList = parentFolder.Folders.Where(f =>
                {
                    return f.Name == directory || f.Name.StartsWith(directory);
                }).OrderBy(f => f.Name != directory);

                Folder root = folderList.FirstOrDefault();
                if (root != null)
                {
                    parentFolder = root;
                    LoadFolders(parentFolder);
                    continue;
                }
                else
                    break;
            }

            // After a break this is the deepest matched folder. For example, "A/X/Y" where A
            // exists but has no X returns A, not null.
            return parentFolder;
        }

        /// <summary>
        /// Missing folders are created along the path, the first segment at the list root, and the
        /// deepest folder is returned.
        /// </summary>
        public Folder BuildFolder(List list, string folder)
        {
            List<string> directories = folder.Split('/').ToList();
            Folder parentFolder = null;

            for (int i = 0; i < directories.Count; i++)
            {
                // Trailing characters from this set are cut from each segment before matching and
                // creating, so "Docs. " becomes "Docs".
                char[] specialChars = { ',', '.', ' ', '#', '%', '*', ':', '<', '>', '?', '/', '|' };

                string directory = directories[i].TrimEnd(specialChars);

                if (parentFolder == null)
                {
                    context.Load(list.RootFolder.Folders);
                    context.ExecuteQuery();

                    parentFolder = list.RootFolder.Folders.Where(f =>
                    {
                        return f.Name == directory;
                    }).FirstOrDefault();
                    if (parentFolder == null)
                    {
                        // The first segment is created at the list root and then looked up again.
                        CreateFolder(list.RootFolder, directory.Trim());
                        // Stepping i back makes the loop handle the same segment again, so the
                        // folder just created is found and its subfolders are loaded like those of
                        // one that already existed.
                        i--;
                        continue;
                    }
                    LoadFolders(parentFolder);
                    continue;
                }

                // Matching works as in GetFolder: the exact name first, else the first folder
                // whose name starts with the segment.
                var folderList = parentFolder.Folders.Where(f =>
                {
                    return f.Name == directory || f.Name.StartsWith(directory);
                }).OrderBy(f => f.Name != directory);

                Folder root = folderList.FirstOrDefault();

                if (root != null)
                {
                    parentFolder = root;
                    LoadFolders(parentFolder);
                }
                else
                {
                    string folderName = directory;

                    if (directories.Last() == directory)
                    {
                        folderName = $"{directory}";
                    }

                    // After creating, the subfolders are reloaded and i is stepped back, so the
                    // next pass finds the new folder. Tracing "A/B" with neither present: pass 0
                    // creates A, pass 0 again finds it, pass 1 creates B inside A, and pass 1
                    // again selects B, which is returned.
                    CreateFolder(parentFolder, folderName.Trim());
                    LoadFolders(parentFolder);

                    i--;
                }
            }

            return parentFolder;
        }

        public Microsoft.SharePoint.Client.File UploadFile(Folder folder, string fileName, string path)
        {
            try
            {
                // The folder's existing files are loaded once and used for the name clash check
                // below.
                context.Load(folder.Files);
                context.ExecuteQuery();
                // Only letters, digits, dot, underscore and space survive, so "Plan-v2
                // (final).xlsx" becomes "Planv2 final.xlsx".
                fileName = Regex.Replace(fileName, @"[^0-9a-zA-Z._ ]", string.Empty);
                var uploadedFileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                var uploadedFileExtension = System.IO.Path.GetExtension(fileName);

                int iteration = 1;
                string newFileName = uploadedFileName;

                // With "a.pdf" and "a (1).pdf" already present, the loop tries "a (1)" and then
                // settles on "a (2)". The extension is kept apart so that the counter goes before
                // it.
                while (folder.Files.Where(f => f.Name == newFileName + uploadedFileExtension).Count() > 0)
                {
                    newFileName = uploadedFileName + string.Format(" ({0})", iteration);
                    iteration++;
                }

                newFileName = newFileName + uploadedFileExtension;


                byte[] fileBytes = null;

                // path is either a local file to read or, when no such file exists, the file
                // content itself in Base64.
                if (System.IO.File.Exists(path))
                {
                    fileBytes = System.IO.File.ReadAllBytes(path);
                }
                else
                {
                    fileBytes = Convert.FromBase64String(path);
                }


                var fCI = new FileCreationInformation
                {
                    ContentStream = new System.IO.MemoryStream(fileBytes),
                    Url = newFileName
                };

                var uploadFile = folder.Files.Add(fCI);

                context.Load(uploadFile);
                context.ExecuteQuery();

                return uploadFile;
            }
            catch (Exception)
            {
                // Any failure, a bad Base64 string included, gives null instead of an exception.
                return null;
            }


        }

        public string DownloadFile(Folder folder, string name, string downloadTo = "./")
        {
            try
            {
                context.Load(folder.Files);
                context.ExecuteQuery();

                // When no file has this exact name, the method ends in the catch and returns an
                // empty string.
                var filesMatched = folder.Files.Where(f => f.Name == name).FirstOrDefault();

                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine(filesMatched.ServerRelativeUrl);

                var fileContent = Microsoft.SharePoint.Client.File.OpenBinaryDirect(context, filesMatched.ServerRelativeUrl);

                // An empty or null downloadTo falls back to the working directory. A local file of
                // the same name is overwritten, because File.Create truncates it.
                var baixado = System.IO.Path.Combine(string.IsNullOrEmpty(downloadTo) ? "./" : downloadTo, filesMatched.Name);
                using (var fileStream = System.IO.File.Create(baixado))
                {
                    fileContent.Stream.CopyTo(fileStream);
                    return (baixado);
                }
            }
            catch
            {
                // The empty string is the only failure signal, so callers check it instead of
                // catching.
                return string.Empty;
            }
        }
    }
}
