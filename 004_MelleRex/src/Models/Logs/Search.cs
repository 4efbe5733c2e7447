using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace MelleRex.Models.Logs
{
    /// <summary>
    /// Model of Process and Search of Tribunal data
    /// </summary>
    public class Search
    {
        private string path;
        private List<String> searchResults;
        /// <summary>
        /// List of Automatics results
        /// </summary>
        public List<String> SearchResults
        {
            get => searchResults;
            set => searchResults = value;
        }

        /// <summary>
        /// Construct of Search class
        /// </summary>
        public Search(string path)
        {
            this.path = path;
            searchResults = new List<String>();
            if (File.Exists(this.path))
            {
                // Each line of an existing file is one result; without a file the list starts
                // empty.
                searchResults = File.ReadAllLines(this.path).ToList();
            }
        }
        public void Save(int attempts = 10)
        {
            try
            {
                // The file is overwritten with the whole list each time.
                using (StreamWriter stream = new StreamWriter(path))
                {
                    searchResults.ForEach(r =>
                    {
                        stream.WriteLine(r);
                    });
                    stream.Close();
                    stream.Dispose();
                }
            }
            catch (IOException)
            {
                // On an IO error, such as a locked file, it retries every 200 ms, and after ten
                // attempts a lasting error is thrown to the caller.
                if (attempts <= 1) throw;
                Thread.Sleep(200);
                this.Save(attempts - 1);
            }
            catch (Exception e)
            {
                // Other errors are rethrown with the message only.
                throw new Exception(e.Message);
            }
        }
    }
}
