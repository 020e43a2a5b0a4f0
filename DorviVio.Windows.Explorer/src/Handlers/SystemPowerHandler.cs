/*
 * Reacts to Windows session and power events. When the session ends or is ending, it shuts the WPF
 * application down. On suspend, or on a status change with a critical battery, it pauses file
 * activity. On resume, or on a status change while charging, it runs a resume routine. That
 * routine pauses again, sets the network service's IsResuming flag, waits, then resumes in a
 * finally block and clears the flag. _isPausedForSuspend pairs the pause taken at suspend with one
 * extra Resume in that finally block.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Common.Services;
using GalsaRio.Log;
using Microsoft.Win32;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class SystemPowerHandler
    {
        #region Fields

        private Application _application;
        private NetworkStatusService _networkStatusService;
        private IFileActivityHandler _fileActivityHandler;
        /// <summary>
        /// True from a suspend pause until the resume routine's finally block undoes it. It is only
        /// read and written in the power-mode paths.
        /// </summary>
        private bool _isPausedForSuspend;

        #endregion Fields

        #region Constructor

        public SystemPowerHandler(Application application, NetworkStatusService networkStatusService,
            IFileActivityHandler fileActivityHandler)
        {
            _application = application;
            _networkStatusService = networkStatusService;
            _fileActivityHandler = fileActivityHandler;
            // These are static SystemEvents events. They hold a reference to this handler, which
            // keeps it alive for as long as the subscriptions last.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.SessionEnded += SystemEvents_SessionEnded;
        }

        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            // Both SessionEnding and SessionEnded shut the application down. Whichever arrives
            // first triggers the shutdown.
            _application.Shutdown();
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            _application.Shutdown();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// This runs as an async void event handler. Control returns to SystemEvents at the first
        /// await, which is in the resume branch.
        /// </summary>
        private async void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            PowerModes mode = e.Mode;
            Logger.Info("Mode: {0}, BatteryChargeStatus: {1}", mode,
                System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus);
            // The battery status is read again at decision time, so it can differ from the value
            // logged just above.
            if (mode == PowerModes.Suspend || (mode == PowerModes.StatusChange &&
                                               System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus ==
                                               System.Windows.Forms.BatteryChargeStatus.Critical))
            {
                //System suspending.
                try
                {
                    this.LogI("System going to suspend. Set flags. Event time: " + DateTime.Now.ToString());
                    // Sync stays paused through suspend; the resume branch resumes it. A second
                    // suspend event before that pauses no further.
                    if (!_isPausedForSuspend)
                    {
                        _isPausedForSuspend = true;
                        _fileActivityHandler.Pause();
                    }
                    this.LogI("System going to suspend. IsAnyTaskRunning: " +
                              _fileActivityHandler.IsAnyTaskRunning + ". Event time: " +
                              DateTime.Now.ToString());
                }
                finally
                {
                    this.LogI("System going to suspend. Ready for suspending. Event time: " + DateTime.Now.ToString());
                }
            }
            else if (mode == PowerModes.Resume ||
                     (mode == PowerModes.StatusChange &&
                      System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus ==
                      System.Windows.Forms.BatteryChargeStatus.Charging))
            {
                // The await completes only after the routine's trailing 20-second wait, well after
                // sync has resumed.
                await PowerModeChanged_Resume(e.Mode);
            }
        }

        /// <summary>
        /// A resume without a prior suspend (for example, a status change to charging) still takes
        /// one Pause and one Resume here. _isPausedForSuspend stays false, so no extra Resume is
        /// made.
        /// </summary>
        private async Task PowerModeChanged_Resume(PowerModes mode)
        {
            GalsaRio.Log.Logger.SetCurrentThreadName("PowerModeChanged");
            // The pause is taken before the try, so the Resume in finally always has a matching
            // Pause, even if logging or the delay throws.
            _fileActivityHandler.Pause();
            try
            {
                // Stays true for the whole 50-second window. The finally block clears it on both
                // the normal and the exception path.
                _networkStatusService.IsResuming = true;

                //System resuming.
                this.LogI("System goes to resume. IsSiteProcessing: " +
                          _fileActivityHandler.IsAnyTaskRunning + ". Event time: " +
                          DateTime.Now.ToString());
                this.LogI("System goes to resume. Waiting suspending codes to finish. Event time: " + DateTime.Now.ToString());
                this.LogI("System goes to resume. Resume all sync in 1 minute. Event time: " + DateTime.Now.ToString());
                // Waits 50 seconds (the log says 1 minute) without blocking the calling thread.
                await Task.Delay(50000);

                //After resume.
                this.LogI("System goes to resume. Attempt to resume all sync. Event time: " + DateTime.Now.ToString());
                this.LogI("Check/Restart update downloader");
            }
            catch (Exception ex)
            {
                // Exceptions from the waiting period are logged and swallowed. The finally block
                // still resumes sync.
                Logger.LogE(ex);
            }
            finally
            {
                _fileActivityHandler.Resume();
                // The pause taken at suspend ends here too.
                if (_isPausedForSuspend)
                {
                    _isPausedForSuspend = false;
                    _fileActivityHandler.Resume();
                }
                // Cleared after both Resume calls, so IsResuming does not turn false while sync is
                // still paused.
                _networkStatusService.IsResuming = false;
            }

            // Waits a further 20 seconds after sync has resumed, without blocking the calling
            // thread.
            await Task.Delay(20000);
        }

        #endregion Methods
    }
}
