namespace BrireRex.Logger
{
    /// <summary>
    /// Minimal logging contract with debug, error and info levels.
    /// </summary>
    public interface ILog
    {
        void debug(string message);
        void error(string message);
        void info(string message);
    }
}
