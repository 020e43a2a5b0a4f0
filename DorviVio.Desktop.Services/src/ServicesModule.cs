/*
 * Registers the service providers, helpers and settings in Autofac, each as a single shared
 * instance. As a result, CryptoProvider, PemHelper and CryptoSettings are each created once, and
 * the caches and event subscriptions in DeviceInfoProvider and DevicePowerStatusProvider exist
 * once per container.
 */
using Autofac;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services.Helper;
using DorviVio.Desktop.Services.Provider;

namespace DorviVio.Desktop.Services
{
    public class ServicesModule : Module
    {

        protected override void Load(ContainerBuilder builder)
        {
            // Being a singleton, every ICryptoProvider consumer gets this same instance and so
            // derives the same AES key.
            builder.RegisterType<CryptoProvider>().As<ICryptoProvider>().SingleInstance();

            builder.RegisterType<DeviceInfoProvider>().As<IDeviceInfoProvider>().SingleInstance();
            builder.RegisterType<NetworkStatusProvider>().As<INetworkStatusProvider>().SingleInstance();
            builder.RegisterType<DevicePowerStatusProvider>().As<IDevicePowerStatusProvider>().SingleInstance();

            builder.RegisterType<PemHelper>().SingleInstance();
            builder.RegisterType<NetworkStatusHelper>().SingleInstance();

            // One CryptoSettings instance is injected everywhere, so every crypto operation reads
            // the values that instance holds.
            builder.RegisterType<CryptoSettings>().SingleInstance();
        }
    }
}
