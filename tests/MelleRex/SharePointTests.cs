/*
 * Checks FenrelorSharePointManager's folder walk, folder building and file upload against a local
 * folder tree named by SHAREPOINT_LOCAL_ROOT. Each run makes its own host folder with part of the
 * process path already present. It then checks where the walk stops, that BuildFolder creates the
 * rest, and what repeated and unreadable uploads give back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using global::MelleRex.FenrelorExchangeManagement;

namespace Tests.MelleRex
{
    /// <summary>The SharePoint part of Browser.UploadAttachments, on the local SharePoint stand-in.</summary>
    [Collection("SharePointLocalRoot")]
    public class SharePointTests
    {
        [Theory]
        [InlineData("Consultas", "Consultas")]
        [InlineData("", "Documentos")]
        [InlineData("Consultas/12 ACME/10001", "12 ACME")]
        public void UploadAttachmentsBuildsTheProcessFolderAndNumbersRepeatedNames(string existing, string deepest)
        {
            // When the variable is unset, it is set to a folder under the temp path and stays set
            // for later runs in the process.
            string root = Environment.GetEnvironmentVariable("SHAREPOINT_LOCAL_ROOT");
            if (string.IsNullOrEmpty(root)) Environment.SetEnvironmentVariable("SHAREPOINT_LOCAL_ROOT", root = Path.Combine(Path.GetTempPath(), "sharepoint-local"));
            // A new host name per run keeps runs apart, and the finally block deletes only this
            // host.
            string host = Guid.NewGuid().ToString("N") + ".sharepoint.test";
            Directory.CreateDirectory(Path.Combine(root, host, "sites", "Consultas", "Documentos", existing));
            try
            {
                var manager = new FenrelorSharePointManager("robot", "secret");
                manager.ConnectToSharePointOnline($"https://{host}/sites/Consultas");
                var documents = manager.GetCollection("Documentos");
                string folder = "Consultas/12 ACME/0001", folderPath = folder + "/Anexos Recebidos";

                // The walk stops at the deepest folder that exists, or the list's root folder, so
                // UploadAttachments builds the rest; a process "10001" is not taken for "0001".
                Assert.Equal(deepest, manager.GetFolder(documents, folderPath).Name);
                var built = manager.BuildFolder(documents, folderPath);
                Assert.Equal("/sites/Consultas/Documentos/" + folderPath, built.ServerRelativeUrl);

                string content = Convert.ToBase64String(Encoding.UTF8.GetBytes("laudo"));
                Assert.Equal("laudo.pdf", manager.UploadFile(built, "laudo.pdf", content).Name);
                // A second upload under the same name gets " (1)" before the extension instead of
                // overwriting the first.
                Assert.Equal("laudo (1).pdf", manager.UploadFile(built, "laudo.pdf", content).Name);
                // Here the content is a path to a file that doesn't exist, and UploadFile returns
                // null rather than throwing.
                Assert.Null(manager.UploadFile(built, "x.eml", Path.Combine(root, "missing.eml")));
                // After BuildFolder, "0001" itself exists, so the walk now stops there.
                Assert.Equal("0001", manager.GetFolder(documents, folder).Name);
            }
            finally
            {
                Directory.Delete(Path.Combine(root, host), true);
            }
        }
    }
}
