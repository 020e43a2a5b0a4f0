using System;
using System.Linq;
using System.Net;
using Autofac;
using Autofac.Core;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Services;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// The container as the program builds it (ApplicationInitHandler.CreateIocContainer): its
    /// instances, the lines of 001's ExplorerModule that register 024's types, and the modules
    /// the program loads by configuration (024's CommonModule, the REST client's, the services'
    /// and the logger's). 001's own credentials and application info providers are stood in for.
    /// The handlers are resolved first, as InitSoapIocServices does, then the SoapManager.
    /// </summary>
    public sealed class AppContainer : IDisposable
    {
        public IContainer Container { get; }

        public AppContainer()
        {
            TestSettings.Reset();

            var builder = new ContainerBuilder();
            builder.Register(c => CommonSettings.Instance);
            builder.Register(c => SyncStateSettings.Instance);
            builder.Register(c => Configuration.Instance);
            builder.Register(c => Messenger.Default).As<IMessenger>();

            // ExplorerModule (001)
            builder.RegisterType<ADConnectionValidator>().SingleInstance();
            builder.RegisterType<NetworkStatusService>().SingleInstance();
            builder.RegisterType<UpdatesSoapHandler>().SingleInstance();
            builder.RegisterType<AdSoapHandler>().SingleInstance();
            builder.RegisterType<StorageSoapHandler>().SingleInstance();
            builder.RegisterType<ShareSoapHandler>().SingleInstance();
            builder.RegisterType<SearchSoapHandler>().SingleInstance();
            builder.RegisterType<HistorySoapHandler>().SingleInstance();
            builder.RegisterType<TrackChangesSoapHandler>().SingleInstance();
            builder.RegisterType<WorkflowsSoapHandler>().SingleInstance();
            builder.RegisterType<BackupsSoapHandler>().SingleInstance();
            builder.RegisterType<SoapManager>().AsSelf().As<IApiVersionProvider>().SingleInstance()
                .FindConstructorsWith(type => type.GetConstructors().Where(c => c.GetParameters().All(p => !p.ParameterType.Equals(typeof(ShareSoapHandler)))).ToArray());
            builder.RegisterType<LoginStatusProvider>().As<ILoginStatusProvider>().SingleInstance();
            builder.RegisterInstance(new ProgramProviders()).As<ICredentialsStore>();
            builder.RegisterInstance(new ProgramProviders()).As<IApplicationInfoProvider>().As<IApplicationSettings>();

            // Modules loaded by configuration
            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<OpenApiModule>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule((IModule)Activator.CreateInstance(Type.GetType("GalsaRio.Log.LoggerModule, GalsaRio.Log", true)));

            Container = builder.Build();

            Container.Resolve<NetworkStatusService>();
            Container.Resolve<UpdatesSoapHandler>();
            Container.Resolve<AdSoapHandler>();
            Container.Resolve<ShareSoapHandler>();
            Container.Resolve<StorageSoapHandler>();
            Container.Resolve<SearchSoapHandler>();
            Container.Resolve<HistorySoapHandler>();
            Container.Resolve<TrackChangesSoapHandler>();
            Container.Resolve<WorkflowsSoapHandler>();
            Container.Resolve<BackupsSoapHandler>();
            Container.Resolve<SoapManager>();
        }

        public void Dispose()
        {
            Container.Dispose();
            System.IO.Directory.Delete(TestSettings.Dir, true);
        }

        /// <summary>
        /// Stands in for 001's CredentialsProvider and ApplicationInfoProvider.
        /// </summary>
        private class ProgramProviders : ICredentialsStore, IApplicationInfoProvider, IApplicationSettings
        {
            public string Url => "http://127.0.0.1:9/v13/esws/";
            public NetworkCredential Credentials => new NetworkCredential("jroe", "secret");
            public bool IsSso => false;
            public TlsProtocolMode TlsProtocolMode => TlsProtocolMode.Auto;
            public string AppName => "Desktop";
            public string AppVersion => "1.0";
            public string ConfigPath => TestSettings.Dir;
            public string LogPath => null;
            public string ProfilePath => null;
            public bool IsHide => false;
            public string InstanceName => null;
            public string UrlToOpen => null;
            public int FilesCountLimit => 20000;
            public ulong MinFreeSpace => 1073741824;
            public int LastXSecondsDeviation => 0;
            public string ExecutableFullPath => typeof(AppContainer).Assembly.Location;
            public string InstanceTitle => "Desktop";
        }
    }
}
