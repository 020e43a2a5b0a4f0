using System.Threading;
using GalsaRio.Log;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// Thread helpers.
    /// </summary>
    public static class ThreadUtil
    {
        /// <summary>
        /// Aborts the thread when it is still running; a null or finished thread is left alone.
        /// </summary>
        public static void KillThread(Thread thread)
        {
            if (thread == null || !thread.IsAlive)
            {
                return;
            }
            try
            {
                thread.Abort();
            }
            catch (ThreadStateException ex)
            {
                Logger.Warn(ex);
            }
        }
    }
}
