/*
 * Read-only view of the current connection Status, LoginStatus and Profile, plus a login success
 * flag.
 */
using DorviVio.Desktop.ApiClient.Model.Api;
using DorviVio.Desktop.ApiClient.Model.Auth;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IApiConnectionStatusProvider {
		bool IsLoginSuccess { get; }
		ApiConnectionStatus Status { get; }
		LoginStatus LoginStatus { get; }
		ProfileModel Profile { get; }
	}
}
