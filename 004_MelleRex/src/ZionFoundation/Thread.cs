using System;

namespace ZionFoundation.Threading
{
    /// <summary>
    /// Polling thread: once started, Execute runs on a background thread every interval ms.
    /// </summary>
    public class Thread
    {
        protected int interval = 1000;
        private System.Threading.Thread thread;

        /// <summary>
        /// Starts the polling thread when execute is true.
        /// </summary>
        public void Initilize(bool execute)
        {
            if (execute) Start();
        }

        public virtual void Execute()
        {
        }

        /// <summary>
        /// A second call while the thread runs does nothing. A tick that throws is reported and the
        /// next tick runs as usual.
        /// </summary>
        public void Start()
        {
            if (thread != null) return;
            thread = new System.Threading.Thread(() =>
            {
                while (true)
                {
                    try { Execute(); }
                    catch (Exception ex) { Console.Error.WriteLine($"{GetType().Name}: {ex}"); }
                    System.Threading.Thread.Sleep(interval);
                }
            }) { IsBackground = true };
            thread.Start();
        }
    }
}
