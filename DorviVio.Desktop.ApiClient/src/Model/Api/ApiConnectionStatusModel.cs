/*
 * Connection status enum and the snapshot carried by ApiConnectionStatusChangedMessage;
 * IsLogginSuccess is filled from whether Status is LoggedIn.
 */
using DorviVio.Desktop.ApiClient.Model.Auth;

namespace DorviVio.Desktop.ApiClient.Model.Api {
	public enum ApiConnectionStatus {
		Unavailable,
		LoggedOut,
		LoggingIn,
		LoggedIn,
		AdError,
		OtherIssue
	}

	public class ApiConnectionStatusModel {
		public bool IsLogginSuccess { get; set; }
		public ApiConnectionStatus Status { get; set; }
		public ProfileModel Profile { get; set; }
	}
}
