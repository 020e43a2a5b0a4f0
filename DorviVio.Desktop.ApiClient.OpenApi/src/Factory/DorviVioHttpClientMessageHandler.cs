/*
 * Wraps each outgoing request: it applies the configured TLS mode for the base URL, then attaches
 * a bearer token that the auth provider picks from the request URI. On a 401 response it
 * re-authenticates once and resends.
 */
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.OpenApi.Factory
{
    public class DorviVioHttpClientMessageHandler : HttpClientHandler
    {
        private readonly IAuthProvider _authProvider;
        private readonly INetworkStatusProvider _networkStatusProvider;
        private readonly TlsProtocolMode _tlsProtocolMode;
        private readonly string _baseUrl;

        public DorviVioHttpClientMessageHandler(IAuthProvider authProvider, INetworkStatusProvider networkStatusProvider, TlsProtocolMode tlsProtocolMode, string baseUrl)
        {
            _authProvider = authProvider;
            _networkStatusProvider = networkStatusProvider;
            _tlsProtocolMode = tlsProtocolMode;
            _baseUrl = baseUrl;
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // This runs before every send, not once per handler, so each request passes through
            // the network-status provider first.
            await _networkStatusProvider.SetTlsProtocolConnection(_tlsProtocolMode, _baseUrl);
            var accessToken = await _authProvider.GetAccessToken(request.RequestUri.ToString());

            // A null or empty token leaves the request without an Authorization header. The auth
            // provider returns one for login and version URIs.
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            var response = await base.SendAsync(request, cancellationToken);

            // Only one retry is made. If the resent request also gets a 401, that response is
            // returned as is.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Authenticate lets the provider obtain fresh tokens; the token for the same URI
                // is then looked up again.
                await _authProvider.Authenticate();
                accessToken = await _authProvider.GetAccessToken(request.RequestUri.ToString());

                // The response's RequestMessage is the request just sent, and its Authorization
                // header is overwritten with the new token before resending.
                var retryRequest = response.RequestMessage;
                retryRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                response = await base.SendAsync(retryRequest, cancellationToken);
            }

            return response;
        }
    }
}
