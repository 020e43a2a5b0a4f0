using Autofac;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Services.Provider;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DorviVio.Desktop.Services.Tests
{
    public class ServicesModuleTests
    {
        [Fact]
        public void Module_HandsOutTheProviders()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Messenger.Default).As<IMessenger>();
            builder.RegisterGeneric(typeof(NullLogger<>)).As(typeof(ILogger<>));
            builder.RegisterModule<ServicesModule>();

            using (var container = builder.Build())
            {
                Assert.IsType<CryptoProvider>(container.Resolve<ICryptoProvider>());
                Assert.IsType<DeviceInfoProvider>(container.Resolve<IDeviceInfoProvider>());
                Assert.IsType<NetworkStatusProvider>(container.Resolve<INetworkStatusProvider>());
            }
        }
    }
}
