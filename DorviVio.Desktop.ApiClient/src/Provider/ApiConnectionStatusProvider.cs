/*
 * Tracks the API connection state from messenger traffic and republishes it. The constructor
 * subscribes to auth state and credential change messages. Auth updates copy the status and login
 * status and broadcast an ApiConnectionStatusChangedMessage only when Status differs from the
 * previous one.
 */
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;

namespace DorviVio.Desktop.ApiClient.Provider {
	public class ApiConnectionStatusProvider : IApiConnectionStatusProvider {
		private ICredentialsStore _credentialsStore;
		private IMessenger _messenger;
		private ILogger<ApiConnectionStatusProvider> _logger;

		public bool IsLoginSuccess => Status == ApiConnectionStatus.LoggedIn;
		public ApiConnectionStatus Status { get; private set; }
		public LoginStatus LoginStatus { get; private set; }
		public ProfileModel Profile { get; private set; }

		public ApiConnectionStatusProvider(ICredentialsStore credentialsStore, IMessenger messenger, ILogger<ApiConnectionStatusProvider> logger) {
			_credentialsStore = credentialsStore;
			_messenger = messenger;
			_logger = logger;

			_messenger.Register<AuthApiStateChangedMessage>(this, Receive);
			_messenger.Register<CredentialsChangedMessage>(this, Receive);
		}

		/// <summary>
		/// Only a Url or Username change resets to LoggedOut with an Unknown login status. No
		/// message is sent and Profile is kept, so the next auth update is compared against
		/// LoggedOut.
		/// </summary>
		public void Receive(CredentialsChangedMessage message) {
			if (message.What == CredentialsChangedWhat.Url || message.What == CredentialsChangedWhat.Username) {
				Status = ApiConnectionStatus.LoggedOut;
				LoginStatus = LoginStatus.Unknown;
			}
		}

		/// <summary>
		/// Profile is replaced only on LoggedIn, so after logout it keeps the last profile.
		/// Example: LoggedIn to LoggedIn updates Profile silently, while LoggedOut to LoggedIn
		/// broadcasts with IsLogginSuccess true.
		/// </summary>
		public void Receive(AuthApiStateChangedMessage message) {
			bool changed = Status != message.Status;
			Status = message.Status;
			LoginStatus = message.LoginStatus;

			if (Status == ApiConnectionStatus.LoggedIn) {
				Profile = message.Profile;
			}

			if (changed) {
				_messenger.Send(new ApiConnectionStatusChangedMessage(new ApiConnectionStatusModel() {
					Status = Status,
					IsLogginSuccess = IsLoginSuccess,
					Profile = Profile
				}));
			}
		}
	}
}
