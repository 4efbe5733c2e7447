/*
 * Lazily creates one shared search-result logger writing to SearchResultLog.txt under the logs
 * folder.
 */
using MelleRex.Models.Logs;

namespace MelleRex.Persistence
{
    internal class Logs
    {
        private static Search searchLog;
        public static Search SearchLog { get { if (searchLog == null) searchLog = new Search(Basic.LogsFolder + "SearchResultLog.txt"); return searchLog; } set => searchLog = value; }
    }
}
