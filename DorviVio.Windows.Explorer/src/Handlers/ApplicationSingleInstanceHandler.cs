/*
 * Keeps one running instance per mutex name. CheckStartSingleInstance runs at startup: it creates
 * and holds a named mutex. If another process already holds that mutex, it passes the startup
 * parameters to that process's window and throws ApplicationStartException so the caller stops
 * this start. StopSingleInstance releases the mutex at shutdown.
 */
using System;
using System.Threading;
using NLog;
using GalsaRio.Common;
using LogManager = NLog.LogManager;
using DorviVio.Windows.Explorer.Exceptions.App;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class ApplicationSingleInstanceHandler
    {

        private Mutex mutex;
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        private string _mutexName;
        public string InstanceName { get; private set; }


        public ApplicationSingleInstanceHandler(string mutexName, string instanceName)
        {
            _mutexName = mutexName;
            InstanceName = instanceName;
        }

        [Log]
        public void CheckStartSingleInstance(string parameters)
        {
            bool createdNew = false;
            try
            {
                // With mutexName "M" and instanceName "x" the name is "M_x"; with a null or empty
                // instance name it is just "M", so differently named instances do not block each
                // other.
                var name = _mutexName + (!String.IsNullOrEmpty(InstanceName) ? "_" + InstanceName : "");
                // initiallyOwned true makes the creating process the owner; createdNew comes back
                // false when a mutex of this name already exists.
                mutex = new Mutex(true, name, out createdNew);
                if (createdNew == false)
                {
                    // Looks up the running instance's top-level window by its exact title; if none
                    // is found, nothing is sent, but the start is still refused below.
                    var hWndDesktop = WinApiProvider.FindWindow(null, "@@MELNOLIX ShareSyncWin@@");
                    if (hWndDesktop != IntPtr.Zero)
                    {
                        if (!string.IsNullOrEmpty(parameters))
                        {
                            // Forwards the startup parameters string to the running instance;
                            // without parameters the same message goes with zero arguments.
                            WinApiProvider.SendMessageBool(hWndDesktop, 1049u, 0, parameters);
                        }
                        else
                        {
                            WinApiProvider.SendMessage(hWndDesktop, 1049u, 0, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // createdNew stays false if the Mutex constructor threw, so a failure above also ends
            // in ApplicationStartException.
            if (!createdNew)
                throw new ApplicationStartException();
        }

        [Log]
        public void StopSingleInstance()
        {
            try
            {
                // The null-conditional calls make this a no-op when no mutex was created or it was
                // already stopped; errors are logged and the field is cleared either way.
                mutex?.Close();
                mutex?.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                mutex = null;
            }
        }
    }
}
