using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IAuthApi"/>: the OAuth providers offered for sign-in.
    /// </summary>
    public interface IAuthApi
    {
        Task<SoapResult<IEnumerable<OAuthProviderInfoEx>>> GetOAuthConfig();

        Task<OauthLoginInfo> GetOAuthLogin(OAuthProviderInfoEx oauthProviderInfo);
    }
}
