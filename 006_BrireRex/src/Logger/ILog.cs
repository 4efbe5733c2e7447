/*
 * Defines the three log levels that every logger implements: info, error and debug.
 */
namespace BrireRex.Logger {
    public interface ILog {
        void info(string message);
        void error(string message);
        void debug(string message);
    }
}
