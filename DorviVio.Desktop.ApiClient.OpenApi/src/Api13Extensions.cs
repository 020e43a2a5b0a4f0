/*
 * Registers the HTTP client factory and the token provider as container-wide singletons on an
 * Autofac builder.
 */
using System.Net.Http;
using Autofac;
using DorviVio.Desktop.ApiClient.OpenApi.Factory;
using DorviVio.Desktop.ApiClient.OpenApi.Provider;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Provider;
using DorviVio.Desktop.ApiClient.OpenApi.Client;

namespace DorviVio.Desktop.ApiClient.OpenApi
{
    public static class Api13Extensions
    {
        public static void RegisterHttpFactory(this ContainerBuilder builder)
        {
            builder.RegisterType<DorviVioHttpClientFactory>()
                   .As<IHttpClientFactory>()
                   .SingleInstance();

            // One registration serves both interfaces, so tokens written through ITokenStore are
            // the ones read back through ITokenProvider.
            builder.RegisterType<TokenProvider>()
                   .As<ITokenStore>()
                   .As<ITokenProvider>()
                   .SingleInstance();
        }
    }
}
