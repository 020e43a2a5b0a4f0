/*
 * Builds HttpClient instances that send through the custom message handler. Each one reads the URL
 * and TLS mode from the credentials store at the moment it is created. The auth and network-status
 * services are held here and handed to every new handler.
 */
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.Core.Interface;
using System;
using System.Net.Http;

namespace DorviVio.Desktop.ApiClient.OpenApi.Factory
{
    public class DorviVioHttpClientFactory : IHttpClientFactory
    {
        private readonly IAuthProvider _authProvider;
        private readonly ICredentialsStore _credentialsStore;
        private readonly INetworkStatusProvider _networkStatusProvider;

        public DorviVioHttpClientFactory(IAuthProvider authProvider
                                        , ICredentialsStore credentialsStore
                                        , INetworkStatusProvider networkStatusProvider)
        {
            _authProvider = authProvider;
            _credentialsStore = credentialsStore;
            _networkStatusProvider = networkStatusProvider;
        }

        /// <summary>
        /// The name argument is not used. Each call creates a new handler and client, so later
        /// changes in the store reach only clients created afterwards.
        /// </summary>
        public HttpClient CreateClient(string name)
        {
            var clientHandler = new DorviVioHttpClientMessageHandler(_authProvider, _networkStatusProvider, _credentialsStore.TlsProtocolMode, _credentialsStore.Url);
            var httpClient = new HttpClient(clientHandler);

            // Without a stored URL the client has no BaseAddress, so requests must then use
            // absolute URIs.
            if (!string.IsNullOrEmpty(_credentialsStore.Url))
                httpClient.BaseAddress = new Uri(_credentialsStore.Url);

            return httpClient;
        }
    }
}
