using System;
using System.Linq;
using Autofac;
using Autofac.Core;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.OpenApi;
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
    /// instances, the lines of 001's ExplorerModule that register 024's types, 001's own providers
    /// (stood in for by the test's), the modules the program loads by configuration (024's
    /// CommonModule, the REST client's, the services' and the logger's), then what the test adds
    /// (the parts' modules). The handlers are resolved first, as InitSoapIocServices does, then
    /// the SoapManager.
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
            builder.RegisterInstance(providers).AsImplementedInterfaces();

            // Modules loaded by configuration
            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<OpenApiModule>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule((IModule)Activator.CreateInstance(Type.GetType("GalsaRio.Log.LoggerModule, GalsaRio.Log", true)));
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
    }
}
