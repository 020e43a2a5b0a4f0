/*
 * Details returned per OAuth provider id: client key, token, and login and success URLs.
 */
namespace DorviVio.Desktop.ApiClient.Model.Auth {
	public class OauthLoginModel {
		public string ProviderId { get; set; }
		public string ClientKey { get; set; }

		public string Token { get; set; }
		public string LoginUrl { get; set; }
		public string SuccessUrl { get; set; }
	}
}
