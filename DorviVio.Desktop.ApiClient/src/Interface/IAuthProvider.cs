/*
 * Supplies an access token for a given request URI and starts authentication.
 */
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IAuthProvider {
		Task<string> GetAccessToken(string requestUri);
		Task Authenticate();
	}
}
