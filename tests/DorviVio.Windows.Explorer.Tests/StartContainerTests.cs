using System.Runtime.Serialization;
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using Microsoft.Extensions.Logging;
using DorviVio.Desktop.UI.Support.Provider;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.ThirdSight.ViewModel;
using Autofac.Builder;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The container ApplicationInitHandler builds at start (CreateIocContainer, LoadOptionalModules)
    /// from the program's App.config. The handler's constructor, which hooks the running WPF
    /// application, is skipped; the App itself stands on the Mono-only WPF stand-in.
    /// </summary>
    // In the program's collection: the container's services set process-wide instances
    // (SoapManager.Instance, CommonService.Instance, Application.Current) that those tests share,
    // so these run one after another with them, after the program host has set them up.
    [Collection("Program")]
    public class StartContainerTests
    {
        // The app on the Mono-only WPF application stand-in; it keeps the resources already put in
        // the application's (the program host's), which the modules merge their own into.
        internal static App NewApp()
        {
            var resources = System.Windows.Application.Current?.Resources;
            var app = new App();
            if (resources != null)
            {
                app.Resources = resources;
            }

            return app;
        }

        // The app's activity queue from the scope, as the start (App.OnStartup) takes it before the
        // main window loads.
        internal static FileActivityHandler AppQueue(ILifetimeScope scope)
        {
            var queue = scope.Resolve<FileActivityHandler>();
            typeof(App).GetProperty(nameof(App.FileActivityHandler)).SetValue(NewApp(), queue);
            return queue;
        }

        private class StartHandler : ApplicationInitHandler
        {
            public StartHandler() : base(null)
            {
            }

            public static StartHandler Create() => (StartHandler)FormatterServices.GetUninitializedObject(typeof(StartHandler));

            public void LoadModules(ContainerBuilder builder) => LoadOptionalModules(builder);

            public void BuildContainer(App app, string[] args)
            {
                _app = app;
                InitCommandLine(args);
                CreateIocContainer();
            }
        }

        [Fact]
        public void The_start_container_resolves_the_handlers_and_the_parts_services()
        {
            var app = NewApp();
            var start = StartHandler.Create();
            // The handlers register with Messenger.Default; a messenger of this test keeps them
            // from answering the other tests' messages.
            var messenger = Messenger.Default;
            Messenger.OverrideDefault(new Messenger());
            try
            {
                start.BuildContainer(app, new[] { "-Instance", "Test" });

                var container = start.Container;
                Assert.Equal("Test", container.Resolve<CommandLineParametersHandler>().InstanceName);
                Assert.IsType<FileActivityHandler>(container.Resolve<IFileActivityHandler>());
                Assert.IsType<Handlers.DbContextHelper>(container.Resolve<IDbContextHelper>());
                Assert.NotNull(container.Resolve<ConflictFileHandler>());
                Assert.NotNull(container.Resolve<StorageListHandler>());
                Assert.NotNull(container.Resolve<SyncTraceHandler>());
                Assert.NotNull(container.Resolve<ILoggerFactory>());
                Assert.NotNull(container.Resolve<IDeviceInfoProvider>());
                Assert.NotNull(container.Resolve<IApiClient>());
                // Registered, not made: their constructors replace process-wide instances
                // (InitDbContext makes LocalStore's helper for the program's path).
                Assert.True(container.IsRegistered<LocalStore.Helpers.DbContextHelper>());
                Assert.True(container.IsRegistered<SyncCommonService>());
                // ExplorerModule comes after the parts' modules: its single SOAP handlers win over
                // CommonModule's per-use registrations.
                Assert.Same(container.Resolve<StorageSoapHandler>(), container.Resolve<StorageSoapHandler>());
            }
            finally
            {
                Messenger.OverrideDefault(messenger);
            }
        }

        [Fact]
        public void The_optional_modules_of_the_app_config_are_registered()
        {
            // ThirdSight's module merges its resources into the application's.
            NewApp();
            var builder = new ContainerBuilder();

            StartHandler.Create().LoadModules(builder);

            // Built without activating the modules' start-up services, which need the whole app.
            using (var container = builder.Build(ContainerBuildOptions.IgnoreStartableComponents))
            {
                Assert.True(container.IsRegistered<IAdConnectionStatusProvider>());
                Assert.True(container.IsRegistered<SyncTraceDataProvider>());
                Assert.True(container.IsRegistered<ThirdSightState>());
            }
        }
    }
}
