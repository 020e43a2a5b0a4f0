/*
 * Wraps Process members whose getters can throw, for example when the process has exited or access
 * is denied. Callers get null or an empty list instead of an exception, and every caught exception
 * is logged as a warning. The module helpers chain together: SafeProcessMainModule may return
 * null, and SafeProcessModuleFileName accepts that null.
 */
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace GalsaRio.Common
{
    public static class ProcessExtensions
    {
        public static string SafeProcessName(this Process process)
        {
            if (process == null)
            {
                return null;
            }
            try
            {
                // Formats the result as "name (1234)". If this throws, reading the id alone is
                // tried next.
                return $"{process.ProcessName} ({process.Id})";
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);

                try
                {
                    return process.Id.ToString();
                }
                catch (Exception ex1)
                {
                    Logger.Warn(ex1);
                    return null;
                }
            }
        }
        /// <summary>
        /// A null process gives null, but a failure gives an empty list, so callers must handle
        /// both.
        /// </summary>
        public static List<int> SageProcessThreads(this Process process)
        {
            if (process == null)
            {
                return null;
            }
            try
            {
                // Cast is needed because Threads is a non-generic collection; only the thread ids
                // are kept.
                return process.Threads.Cast<ProcessThread>().ToList().ConvertAll(thd => thd.Id);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                return new List<int>();
            }
        }

        public static ProcessModule SafeProcessMainModule(this Process process)
        {
            if (process == null)
            {
                return null;
            }
            try
            {
                // Reading MainModule can throw, for example when access to the process is denied;
                // null is returned then.
                return process.MainModule;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                return null;
            }
        }

        public static string SafeProcessModuleFileName(this ProcessModule processModule)
        {
            if (processModule == null)
            {
                return null;
            }
            try
            {
                return processModule.FileName;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                return null;
            }
        }
    }
}
