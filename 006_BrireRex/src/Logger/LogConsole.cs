/*
 * Writes each message to standard output as "[LEVEL], time and date - message".
 */
using System;

namespace BrireRex.Logger {
    internal class LogConsole : ILog {
        public enum LogType {
            DEBUG,ERROR,INFO
        }
        public void debug(string message) {
            WriteLog(LogType.DEBUG, message);
        }
        public void error(string message) {
            WriteLog(LogType.ERROR, message);
        }
        public void info(string message) {
            WriteLog(LogType.INFO, message);
        }
        private void WriteLog(LogType Type, string Message) {
            // The "g" format gives the enum member name, such as DEBUG.
            Console.WriteLine($"[{Type.ToString("g")}], {string.Format("{0:hh:mm:ss dd/MM/yyyy}", DateTime.Now)} - {Message}");
        }
    }
}
