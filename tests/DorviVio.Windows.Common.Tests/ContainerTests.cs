using Autofac;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using Xunit;

namespace DorviVio.Windows.Common.Tests
{
    [Collection("Shared state")]
    public class ContainerTests
    {
        private readonly IContainer _container;

        public ContainerTests(AppContainer app)
        {
            _container = app.Container;
        }

        [Fact]
        public void TheManagerHandlersAndProvidersResolveAsTheProgramRegistersThem()
        {
            var manager = _container.Resolve<SoapManager>();
            Assert.Same(manager, SoapManager.Instance);
            Assert.Same(manager, _container.Resolve<IApiVersionProvider>());
            Assert.Same(_container.Resolve<ShareSoapHandler>(), ShareSoapHandler.Instance);
            Assert.Same(_container.Resolve<StorageSoapHandler>(), StorageSoapHandler.Instance);
            Assert.IsType<LoginStatusProvider>(_container.Resolve<ILoginStatusProvider>());
            Assert.NotNull(_container.Resolve<CommonService>());
            foreach (var type in new[] { typeof(GalsaRio.Common.ActiveDirectory.ADConnectionValidator), typeof(AdSoapHandler), typeof(UpdatesSoapHandler), typeof(SearchSoapHandler), typeof(HistorySoapHandler),
                typeof(TrackChangesSoapHandler), typeof(WorkflowsSoapHandler), typeof(BackupsSoapHandler),
                typeof(Soap13.ShareSoapHandler), typeof(Soap13.StorageSoapHandler), typeof(Soap13.UpdatesSoapHandler), typeof(Soap13.FavoritesApiHandler),
                typeof(Soap13.HistoryApiHandler), typeof(Soap13.MonitorApiHandler), typeof(Soap13.CheckedOutApiHandler), typeof(Soap13.RecycleBinApiHandler),
                typeof(Soap13.SearchApiHandler), typeof(Soap13.OperationsApiHandler), typeof(Soap13.SharedPathApiHandler), typeof(Soap13.ApiDrivesProvider) })
            {
                Assert.NotNull(_container.Resolve(type));
            }
        }

        [Fact]
        public void TheApisFollowTheServerGeneration()
        {
            var manager = _container.Resolve<SoapManager>();
            var url = "http://127.0.0.1:9/esws/";

            manager.ReInit(url, "jroe", "secret", false, false, null, "7.2");
            Assert.Same(ShareSoapHandler.Instance, _container.Resolve<IShareApi>());
            Assert.Same(StorageSoapHandler.Instance, _container.Resolve<IDriveFilesApi>());
            Assert.Same(StorageSoapHandler.Instance, _container.Resolve<IApiDrivesProvider>());
            Assert.IsType<TrackChangesSoapHandler>(_container.Resolve<IMonitorApi>());

            manager.ReInit(url, "jroe", "secret", false, false, null, "13.0");
            try
            {
                Assert.True(manager.IsV13);
                Assert.IsType<Soap13.ShareSoapHandler>(_container.Resolve<IShareApi>());
                Assert.IsType<Soap13.StorageSoapHandler>(_container.Resolve<IDriveFilesApi>());
                Assert.IsType<Soap13.ApiDrivesProvider>(_container.Resolve<IApiDrivesProvider>());
                Assert.IsType<Soap13.MonitorApiHandler>(_container.Resolve<IMonitorApi>());
            }
            finally
            {
                manager.ReInit(url, "jroe", "secret", false, false, null, "7.2");
            }
        }
    }
}
