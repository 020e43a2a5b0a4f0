/*
 * Writable access and refresh tokens, with Reset to clear both.
 */
namespace DorviVio.Desktop.ApiClient.Interface {
	public interface ITokenStore {
		string AccessToken { get; set; }
		string RefreshToken { get; set; }
		void Reset();
	}
}
