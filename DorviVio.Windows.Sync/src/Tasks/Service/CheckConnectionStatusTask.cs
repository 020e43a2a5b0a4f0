/*
 * Tries to bring the client back online when SoapManager reports it is not online and active. If
 * domain accounts are configured, the PC must be domain-joined. When it is not, the problem is
 * reported through the messenger and a login status is recorded, with no login attempt. Otherwise
 * the task logs in. On an AD error it retries once, with the stored user name and password set as
 * network credentials.
 */
using System;
using System.Net;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Config;
using GalsaRio.Common.Services;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Sync.Tasks.Service
{
	public class CheckConnectionStatusTask : FileActivityTask
	{
		/// <summary>
		/// Static, so every instance shares it. The first not-joined run sends
		/// ADConnectionErrorMessage and later runs send ProcessErrorMessage instead; nothing here
		/// resets it.
		/// </summary>
		private static bool sIsPcNotJoined;

		private IMessenger _messenger;
		private SoapManager _soapManager;
		private ADConnectionValidator _adConnectionValidator;
		private NetworkStatusService _networkStatusService;

		public CheckConnectionStatusTask(FileActivityItem item, IMessenger messenger,
			SoapManager soapManager,
			ADConnectionValidator adConnectionValidator, NetworkStatusService networkStatusService) : base(item)
		{
			_messenger = messenger;
			_soapManager = soapManager;
			_adConnectionValidator = adConnectionValidator;
			_networkStatusService = networkStatusService;
		}

		protected override void Process()
		{
			if (_soapManager.IsAppOnlineAndActive)
				return;

			Configuration configuration = SettingsBase<Configuration>.Instance;

			Logger.Info("IsAppOnlineAndActive - {0}, IsNetworkAvailable {1}", _soapManager.IsAppOnlineAndActive, _networkStatusService.IsAvailable);

			if (configuration.UserSettings.IsUsingAD && !_adConnectionValidator.IsJoined)
			{
				if(!sIsPcNotJoined)
				{
					_messenger.Send(new ADConnectionErrorMessage()
					{ 
						IsPcJoined = false
					});
					
					sIsPcNotJoined = true;
				}
				else
				{
					_messenger.Send(new ProcessErrorMessage()
					{
						Error = new LoginErrorShowSettingsException(LocaleStrings.Instance.PCNotJoinedToDomain)
					});
				}

				_soapManager.SetLastLoginStatus(-85);

				return;
			}


			// Without network, a login is still tried if an earlier login succeeded; only the case
			// with neither is skipped.
			if (!_networkStatusService.IsAvailable && !_soapManager.IsLoginSuccess)
				return;

			if (!_soapManager.Login(false, false))
			{
				this.LogI("Login error - {0}", _soapManager.LoginErrorMessage);

				if (configuration.UserSettings.IsUsingAD &&
					_soapManager.IsAdError)
				{
					this.LogI("IsSSO - {0}, AdError - {1}, Let try AD OFFLINE", true, true);
					// The retry needs both stored values; an empty user name or password is only
					// logged and the client stays offline.
					if (!String.IsNullOrEmpty(configuration.UserSettings.UserName) && !String.IsNullOrEmpty(configuration.UserSettings.Password))
					{
						_soapManager.SetCredentials(new NetworkCredential(configuration.UserSettings.UserName, configuration.UserSettings.Password));

						_soapManager.Login(true, false);
					}
					else
					{
						this.LogI("Username OR Password is empty!");
					}
				}
			}
		}
	}
}
