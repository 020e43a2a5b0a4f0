/*
 * Authentication contract: a general Authenticate, OAuth login details per provider id, and
 * completing an OAuth login; forceLogout defaults to false.
 */
using DorviVio.Desktop.ApiClient.Model.Auth;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IAuthApiClient {
		Task Authenticate(bool forceLogout = false);
		Task<OauthLoginModel> GetOauthLogin(string providerId);
		Task<LoginModel> LoginOauth(string csToken, string oauthToken, bool forceLogout = false);
	}
}
