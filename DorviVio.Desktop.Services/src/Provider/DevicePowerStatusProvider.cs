/*
 * Turns Windows power and session events into a Status value and DevicePowerStatusMessage
 * broadcasts. The constructor subscribes to the static SystemEvents, so the handlers stay attached
 * for as long as the process runs. Suspend, or a status change while the battery is critical,
 * sends Suspending and then resets Status to Operating. Resume sends Resuming, waits 50 seconds,
 * then sends Operating.
 */
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Message;
using DorviVio.Desktop.Core.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Forms;

namespace DorviVio.Desktop.Services.Provider
{
    public class DevicePowerStatusProvider : IDevicePowerStatusProvider
    {
        private readonly IMessenger _messenger;
        private readonly ILogger<DevicePowerStatusProvider> _logger;

        /// <summary>
        /// Callers can poll this value. Apart from the session-ending states, it returns to
        /// Operating once each power handler finishes.
        /// </summary>
        public DevicePowerStatus Status { get; private set; }

        public DevicePowerStatusProvider(IMessenger messenger, ILogger<DevicePowerStatusProvider> logger)
        {
            _messenger = messenger;
            _logger = logger;

            // SystemEvents is static, so these subscriptions keep this instance reachable and are
            // never removed here.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            SystemEvents.SessionEnded += SystemEvents_SessionEnded;
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            _logger.LogDebug("Reason - {0}", e.Reason.ToString());
            Status = DevicePowerStatus.SessionEnding;
            _messenger.Send<DevicePowerStatusMessage>(new DevicePowerStatusMessage(Status));
        }

        private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
        {
            _logger.LogDebug("Reason - {0}", e.Reason.ToString());
            Status = DevicePowerStatus.SessionEnded;
            _messenger.Send<DevicePowerStatusMessage>(new DevicePowerStatusMessage(Status));
        }

        /// <summary>
        /// As an async void handler, it returns control to SystemEvents at the first await, so the
        /// resume delay does not block event delivery.
        /// </summary>
        private async void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            PowerModes mode = e.Mode;
            var batteryChargeStatus = SystemInformation.PowerStatus.BatteryChargeStatus;
            _logger.LogDebug("PowerMode - {0}, BatteryChargeStatus - {1}", mode, batteryChargeStatus);
            // A critical battery during a status change is handled like a suspend, so listeners
            // get the same warning before power is lost.
            if (mode == PowerModes.Suspend || (mode == PowerModes.StatusChange && batteryChargeStatus == BatteryChargeStatus.Critical))
            {
                try
                {
                    Status = DevicePowerStatus.Suspending;

                    _logger.LogDebug("System going to suspend, processing. Time - {0}", DateTime.Now);
                    // Listeners must react during this send; the finally block sets Status back to
                    // Operating right after, and no Operating message follows in this branch.
                    _messenger.Send<DevicePowerStatusMessage>(new DevicePowerStatusMessage(Status));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
                finally
                {
                    _logger.LogDebug("System going to suspend. ready. Time - {0}", DateTime.Now);
                    Status = DevicePowerStatus.Operating;
                }
            }
            else if (mode == PowerModes.Resume)
            {
                try
                {
                    Status = DevicePowerStatus.Resuming;

                    _logger.LogDebug("System is resuming. Time - {0}", DateTime.Now);
                    _messenger.Send<DevicePowerStatusMessage>(new DevicePowerStatusMessage(Status));
                    _logger.LogDebug("System is resuming, wait 1 min before resume all sync. Time - {0}", DateTime.Now);
                    // This keeps Status at Resuming for 50 seconds so listeners can hold off work
                    // until the system settles.
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(50));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
                finally
                {
                    Status = DevicePowerStatus.Operating;
                    _logger.LogDebug("System is resuming, finished. Time - {0}", DateTime.Now);
                    // Operating is sent even if the send or delay above threw, so listeners are
                    // always told that resuming has ended.
                    _messenger.Send<DevicePowerStatusMessage>(new DevicePowerStatusMessage(Status));
                }
            }
        }
    }
}
