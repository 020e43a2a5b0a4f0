/*
 * Immutable messenger payload with profile, connection status and login status;
 * ApiConnectionStatusProvider copies both statuses on receipt but takes Profile only when the
 * status is LoggedIn.
 */
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;

namespace DorviVio.Desktop.ApiClient.Message {
	public class AuthApiStateChangedMessage {
		public ProfileModel Profile { get; }
		public ApiConnectionStatus Status { get; }
		public LoginStatus LoginStatus { get; }

		public AuthApiStateChangedMessage(ProfileModel profile, ApiConnectionStatus status, LoginStatus loginStatus) {
			Profile = profile;
			Status = status;
			LoginStatus = loginStatus;
		}
	}
}
