/*
 * One object serves as both the read-only ITokenProvider and the writable ITokenStore; Reset sets
 * both tokens to null.
 */
using DorviVio.Desktop.ApiClient.Interface;

namespace DorviVio.Desktop.ApiClient.Provider {
	public class TokenProvider : ITokenProvider, ITokenStore {
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }

		public void Reset() {
			AccessToken = null;
			RefreshToken = null;
		}
	}
}
