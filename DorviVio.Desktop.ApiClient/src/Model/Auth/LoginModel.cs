/*
 * Result of an OAuth login: user names plus access, refresh and secret tokens.
 */
namespace DorviVio.Desktop.ApiClient.Model.Auth {
	public class LoginModel {
		public string UserFullname { get; set; }
		public string UserPrincipalName { get; set; }
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		public string SecretToken { get; set; }
	}
}
