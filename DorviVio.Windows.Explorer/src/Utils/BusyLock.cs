using System;
using System.Threading;

namespace DorviVio.Windows.Explorer.Utils
{
    /// <summary>
    /// Runs one busy piece of work at a time (e.g. a recipient query): a caller waits up to the
    /// timeout for the one before it and skips its work when that one is still running.
    /// </summary>
    public static class BusyLock
    {
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);

        private static readonly object sLock = new object();

        public static void Using(TimeSpan timeout, Action action)
        {
            if (!Monitor.TryEnter(sLock, timeout))
                return;
            try
            {
                action();
            }
            finally
            {
                Monitor.Exit(sLock);
            }
        }
    }
}
