using System;
using System.Diagnostics;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// Process helpers.
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>
        /// The running process with the id; null when there is none (it has exited or never was).
        /// </summary>
        public static Process FindProcessById(int processId)
        {
            try
            {
                return Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// True while a process with the id runs.
        /// </summary>
        public static bool IsProcessAlive(int processId)
        {
            var process = FindProcessById(processId);
            return process != null && !process.HasExited;
        }
    }
}
