/*
 * Read-only access and refresh token pair; ITokenStore is the writable counterpart.
 */
namespace DorviVio.Desktop.ApiClient.Interface {
	public interface ITokenProvider {
		string AccessToken { get; }
		string RefreshToken { get; }
	}
}
