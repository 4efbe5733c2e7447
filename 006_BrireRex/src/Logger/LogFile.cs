/*
 * Appends messages to one of three log files under the PROGRAMDATA folder, one file per level. A
 * static lock shared by all instances serializes writes within the process. Each write opens the
 * file, appends one line and closes it again.
 */
using System.IO;

namespace BrireRex.Logger {
    internal class LogFile : ILog {
        public enum LogType {
            DEBUG,ERROR,INFO
        }
        /// <summary>
        /// These paths are built once, from the PROGRAMDATA environment variable, when the class's
        /// static fields are initialized.
        /// </summary>
        private static string DebugLogFile = $"{System.Environment.GetEnvironmentVariable("PROGRAMDATA")}\\Contoso Software\\Zion Desktop User Suite\\Logs\\application-debug.log";
        private static string ErrorLogFile = $"{System.Environment.GetEnvironmentVariable("PROGRAMDATA")}\\Contoso Software\\Zion Desktop User Suite\\Logs\\application-error.log";
        private static string InfoLogFile = $"{System.Environment.GetEnvironmentVariable("PROGRAMDATA")}\\Contoso Software\\Zion Desktop User Suite\\Logs\\application-info.log";
        private static object CurrentLock = new object();
        public void debug(string message) {
            lock(CurrentLock) {
                WriteLog(LogType.DEBUG, message, DebugLogFile);
            }
        }
        public void error(string message) {
            lock (CurrentLock) {
                WriteLog(LogType.ERROR, message, ErrorLogFile);
            }
        }
        public void info(string message) {
            lock (CurrentLock) {
                WriteLog(LogType.INFO, message, InfoLogFile);
            }
        }
        private void WriteLog(LogType Type, string Message, string LogFile) {
            // Taking the lock a second time here is allowed, because C# locks are reentrant on the
            // same thread.
            lock (CurrentLock) {
                if (!Directory.Exists(LogFile)) Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                // Disposing the new stream releases the file so that AppendText can open it.
                if (!File.Exists(LogFile)) File.Create(LogFile).Dispose();
                using (StreamWriter w = File.AppendText(LogFile)) {
                    w.WriteLine($"[{Type.ToString("g")}], {string.Format("{0:hh:mm:ss dd/MM/yyyy}", System.DateTime.Now)} - {Message}");
                }
            }
        }
    }
}
