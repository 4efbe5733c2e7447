/*
 * Writes messages to the Windows event log under a fixed source, first registering that source
 * with a log named after the executing assembly if it does not exist yet. A static lock serializes
 * writes across all instances.
 */
using System.Diagnostics;
using System.Reflection;

namespace BrireRex.Logger {
    internal class LogWindows : ILog {
        public enum LogType {
            DEBUG,ERROR,INFO
        }
        private static object CurrentLock = new object();
        public void debug(string message) {
            lock (CurrentLock) {
                WriteLog(LogType.DEBUG, message);
            }
        }
        public void error(string message) {
            lock (CurrentLock) {
                WriteLog(LogType.ERROR, message);
            }
        }
        public void info(string message) {
            lock (CurrentLock) {
                WriteLog(LogType.INFO, message);
            }
        }
        private void WriteLog(LogType Type, string Message) {
            lock (CurrentLock) {
                string sSource = "Contoso SelreFen";
                string sLog = Assembly.GetExecutingAssembly().GetName().Name;
                if (!EventLog.SourceExists(sSource)) EventLog.CreateEventSource(sSource, sLog);
                // Each level maps to an event entry type: DEBUG to SuccessAudit, ERROR to Error
                // and INFO to Information.
                switch (Type) {
                    case LogType.DEBUG:
                        EventLog.WriteEntry(sSource, Message, EventLogEntryType.SuccessAudit);
                        break;
                    case LogType.ERROR:
                        EventLog.WriteEntry(sSource, Message, EventLogEntryType.Error);
                        break;
                    case LogType.INFO:
                        EventLog.WriteEntry(sSource, Message, EventLogEntryType.Information);
                        break;
                }
            }
        }
    }
}
