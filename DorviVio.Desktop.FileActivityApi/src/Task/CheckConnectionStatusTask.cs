/*
 * Tries to restore the API login whenever it has not yet succeeded, and reports why it could not.
 * ProcessAsync returns at once if login already succeeded. When the user settings require Active
 * Directory and the PC is not joined, it sends messenger notifications and stops without
 * authenticating. Otherwise it calls the auth client only while the network is available. Any
 * authentication exception is logged and forwarded as a ProcessExceptionMessage rather than
 * thrown.
 */
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Common.Config;
using GalsaRio.Common.Messages;
using GalsaRio.Log;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;

namespace DorviVio.Desktop.FileActivity.Api.Task
{
    public class CheckConnectionStatusTask : FileActivityTask
    {
        /// <summary>
        /// Static, so it is shared by every instance: the first not-joined detection sends an
        /// ADConnectionErrorMessage and sets it, and later detections send a
        /// ProcessExceptionMessage instead.
        /// </summary>
        private static bool sIsPcNotJoined;

        private readonly ILogger<CheckConnectionStatusTask> _logger;
        private readonly IMessenger _messenger;
        private readonly IApiConnectionStatusProvider _apiConnectionStatusProvider;
        private readonly IAdConnectionStatusProvider _adConnectionStatusProvider;
        private readonly INetworkStatusProvider _networkStatusProvider;
        private readonly IAuthApiClient _authApiClient;

        public CheckConnectionStatusTask(
            FileActivityItem item,
            ILogger<CheckConnectionStatusTask> logger,
            IMessenger messenger,
            IApiConnectionStatusProvider apiConnectionStatusProvider,
            IAdConnectionStatusProvider adConnectionStatusProvider,
            INetworkStatusProvider etworkStatusProvider,
            IAuthApiClient authApiClient)
            : base(item)
        {
            _logger = logger;
            _messenger = messenger;
            _apiConnectionStatusProvider = apiConnectionStatusProvider;
            _adConnectionStatusProvider = adConnectionStatusProvider;
            _networkStatusProvider = etworkStatusProvider;
            _authApiClient = authApiClient;
        }

        protected override void Process()
        {
            // Blocks until the async work completes, so Process returns only after any
            // authentication attempt has finished.
            ProcessAsync().Wait();
        }

        private async System.Threading.Tasks.Task ProcessAsync()
        {
            // Already logged in, so there is nothing to check or retry.
            if (_apiConnectionStatusProvider.IsLoginSuccess)
            {
                return;
            }

            var config = SettingsBase<Configuration>.Instance;

            Logger.Debug("LoginStatus - {0}, IsNetworkAvailable {1}, DeviceStatus - {2}", _apiConnectionStatusProvider.Status, _networkStatusProvider.IsAvailable, _apiConnectionStatusProvider.Profile?.AccountStatus);

            // The domain-join check runs before any network or authentication step, so an unjoined
            // PC never reaches Authenticate.
            if (config.UserSettings.IsUsingAD && !_adConnectionStatusProvider.IsJoined())
            {
                if (!sIsPcNotJoined)
                {
                    _messenger.Send(new ADConnectionErrorMessage
                    {
                        IsPcJoined = false
                    });

                    sIsPcNotJoined = true;
                }
                else
                {
                    _messenger.Send(new ProcessExceptionMessage
                    {
                        Exception = new LoginErrorShowSettingsException(LocaleStrings.Instance.PCNotJoinedToDomain)
                    });
                }


                // Sent in both branches, marking the device enrolment as failed before returning.
                _messenger.Send(new AuthApiStateChangedMessage(null, ApiConnectionStatus.OtherIssue, LoginStatus.Failed_DeviceEnrolment));
                return;
            }


            // Login success was already ruled out above, so in practice only network availability
            // decides whether to attempt authentication.
            if (!_networkStatusProvider.IsAvailable && !_apiConnectionStatusProvider.IsLoginSuccess) return;

            try
            {
                Logger.Debug("Authenticating... Status - {0}, LoginStatus - {1}", _apiConnectionStatusProvider.Status, _apiConnectionStatusProvider.LoginStatus);

                // The Status and LoginStatus values logged before and after this call show what
                // the attempt changed.
                await _authApiClient.Authenticate();

                Logger.Debug("Authenticated. Status - {0}, LoginStatus - {1}", _apiConnectionStatusProvider.Status, _apiConnectionStatusProvider.LoginStatus);
            }
            catch (Exception ex)
            {
                // The exception is handled here and not rethrown, so Process completes normally
                // and the error reaches listeners only through the messenger.
                Logger.Error("Authentication error - {0}, Status - {1}, LoginStatus - {2}", ex.Message, _apiConnectionStatusProvider.Status, _apiConnectionStatusProvider.LoginStatus);
                _messenger.Send(new ProcessExceptionMessage
                {
                    Exception = ex
                });
            }
        }
    }
}
