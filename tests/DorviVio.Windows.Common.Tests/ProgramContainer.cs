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
    /// instances, of the parts' modules it registers those 024 stands on (the logger's, the
    /// services', the REST client's and 024's CommonModule), then the lines of 001's ExplorerModule
    /// that register 024's types (after the modules, so they have the last word, as ExplorerModule
    /// has), 001's own providers (stood in for by the test's), then what the test adds (the parts'
    /// modules it tests). The handlers are resolved first, as InitSoapIocServices does, then the
    /// SoapManager.
    /// </summary>
    public static class ProgramContainer
    {
        public static IContainer Build(object providers, Action<ContainerBuilder> register = null)
        {
            var builder = new ContainerBuilder();
            builder.Register(c => CommonSettings.Instance);
            builder.Register(c => SyncStateSettings.Instance);
            builder.Register(c => Configuration.Instance);
            builder.Register(c => Messenger.Default).As<IMessenger>();

            // The parts' modules
            builder.RegisterModule((IModule)Activator.CreateInstance(Type.GetType("GalsaRio.Log.LoggerModule, GalsaRio.Log", true)));
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule<OpenApiModule>();
            builder.RegisterModule<CommonModule>();

            // ExplorerModule (001): its lines for 024's types, not the module itself, which stands in
            // 001 above the parts these tests build on and registers 001's own handlers and timers.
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
            builder.RegisterInstance(providers).AsImplementedInterfaces();
            register?.Invoke(builder);

            var container = builder.Build();

            container.Resolve<NetworkStatusService>();
            container.Resolve<UpdatesSoapHandler>();
            container.Resolve<AdSoapHandler>();
            container.Resolve<ShareSoapHandler>();
            container.Resolve<StorageSoapHandler>();
            container.Resolve<SearchSoapHandler>();
            container.Resolve<HistorySoapHandler>();
            container.Resolve<TrackChangesSoapHandler>();
            container.Resolve<WorkflowsSoapHandler>();
            container.Resolve<BackupsSoapHandler>();
            container.Resolve<SoapManager>();
            return container;
        }

        /// <summary>
        /// Stands in for 001's CredentialsProvider and ApplicationInfoProvider.
        /// </summary>
        public class ProgramProviders : ICredentialsStore, IApplicationInfoProvider, IApplicationSettings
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
            public string ExecutableFullPath => typeof(ProgramContainer).Assembly.Location;
            public string InstanceTitle => "Desktop";
        }
    }
}
