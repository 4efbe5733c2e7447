/*
 * Fetches one file into a local folder unless it is already there. Http and https sources are
 * downloaded with WebClient, and anything else is copied as a file path, overwriting. Failures are
 * logged and rethrown.
 */
using System;
using BrireRex.Logger;
using System.Net;
using System.IO;
using BrireRex.Util;



namespace BrireRex.Util
{
    public class Downloader
    {
        private bool CheckURLValid(string source)
        {
            Uri uriResult;

            return Uri.TryCreate(source, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public void DownloadFile(string FileUri, string DestinationFolder, string FileName)
        {
            Console.WriteLine(string.Format("Baixando arquivo {0}", FileUri));

            IO.CreateDirectory(DestinationFolder);

            try
            {
                // The target path is plain concatenation, so DestinationFolder must end in a
                // backslash, e.g. "C:\dl\" + "a.zip"; that trailing backslash also lets
                // IO.CreateDirectory create the last folder.
                if (!File.Exists(DestinationFolder + FileName))
                {

                    if (CheckURLValid(FileUri))
                    {
                        WebClient client = new WebClient();
                        client.DownloadFile(FileUri, DestinationFolder + FileName);
                    }
                    else
                    {
                        File.Copy(FileUri, DestinationFolder + FileName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                new LogWindows().error(string.Format("Vault Downloader - {0}", ex.Message));
                throw ex;
            }

        }
    }
}
