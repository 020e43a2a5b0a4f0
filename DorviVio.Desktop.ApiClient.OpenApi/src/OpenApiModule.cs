/*
 * Wires the OpenAPI client layer into Autofac. It registers the HTTP factory and token provider,
 * an HttpClient taken from that factory, the generated API client, the connection status provider,
 * and the auth, user, drive and file-versions clients.
 */
using Autofac;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Desktop.ApiClient.OpenApi.Provider;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Provider;
using System.Net.Http;

namespace DorviVio.Desktop.ApiClient.OpenApi
{
    public class OpenApiModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Must register HttpClientFactory for Autofac, to be able to get HttpClient instance
            builder.RegisterHttpFactory();

            // Get HttpClient from HttpClientFactory
            builder.Register(c =>
            {
                // Registered without a lifetime, so each resolution builds a new HttpClient and
                // handler that use the credentials store's current URL and TLS mode.
                return c.Resolve<IHttpClientFactory>().CreateClient();
            });

            // A single registration answers for ApiClient, EswsClient and IApiClient, and each
            // resolution gets a new instance.
            builder.RegisterType<Client.ApiClient>()
                   .AsSelf()
                   .As<EswsClient>()
                   .As<IApiClient>();

            // Besides the two from RegisterHttpFactory, this is the only singleton here; the
            // remaining types are created per resolution.
            builder.RegisterType<ApiConnectionStatusProvider>()
                   .As<IApiConnectionStatusProvider>()
                   .SingleInstance();

            // The factory is a singleton, so it keeps the one AuthProvider it received and passes
            // it to every handler it creates.
            builder.RegisterType<AuthProvider>()
                   .As<IAuthProvider>();

            builder.RegisterType<AuthApiClient>()
                   .As<IAuthApiClient>();
            
            builder.RegisterType<UserApiClient>()
                   .As<IUserApiClient>();
            
            builder.RegisterType<DriveApiClient>()
                   .As<IDriveApiClient>();

            builder.RegisterType<FileVersionsApiClient>()
                   .As<IFileVersionsApiClient>();
        }
    }
}
