/*
 * Decides which token, if any, each request URI gets, and starts authentication through an auth
 * client it resolves lazily. Login, OAuth, captcha and version endpoints get no token. The refresh
 * endpoint gets the refresh token, and sign-out gets the current access token. Any other URI gets
 * the access token, with authentication run first when none is stored.
 */
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using System;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.OpenApi.Provider
{
    public class AuthProvider : IAuthProvider
    {
        private readonly ITokenProvider _tokenProvider;
        private readonly ILifetimeScope _resolver;
        /// <summary>
        /// The client is held weakly, so this provider does not keep it alive. Once it has been
        /// collected, the next access resolves a new one.
        /// </summary>
        private WeakReference _authApiClient;

        protected IAuthApiClient AuthApiClient
        {
            get
            {
                if (_authApiClient == null || !_authApiClient.IsAlive)
                {
                    var authApiClient = _resolver.Resolve<IAuthApiClient>();
                    _authApiClient = new WeakReference(authApiClient);
                }

                return _authApiClient.Target as IAuthApiClient;
            }
        }

        public AuthProvider(ITokenProvider tokenProvider, ILifetimeScope resolver)
        {
            _resolver = resolver;
            _tokenProvider = tokenProvider;
        }

        public async Task Authenticate()
        {
            await AuthApiClient.Authenticate(false);
        }

        public async Task<string> GetAccessToken(string requestUri)
        {
            // These checks run first, so these URIs never trigger Authenticate. Matching is by
            // substring, except that the version check needs the URI to end in /version:
            // ".../api/version" matches, ".../version?x=1" does not.
            if (requestUri.Contains("/user/login/secure") ||
                requestUri.Contains("/user/login/oauth") ||
                requestUri.Contains("/user/login/captcha") ||
                requestUri.EndsWith("/version"))
            {
                return null;
            }

            // The refresh endpoint is sent the refresh token in place of the access token.
            if (requestUri.Contains("/user/login/refresh"))
            {
                return _tokenProvider.RefreshToken;
            }
            else if (requestUri.Contains("/user/login/signOut"))
            {
                return _tokenProvider.AccessToken;
            }
            else
            {
                // An empty access token triggers one Authenticate call. If that stores no token,
                // the empty value is returned and the handler sends no Authorization header.
                if (string.IsNullOrEmpty(_tokenProvider.AccessToken))
                    await Authenticate();

                return _tokenProvider.AccessToken;
            }
        }
    }
}
