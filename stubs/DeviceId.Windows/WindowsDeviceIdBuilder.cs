// Stand-in for the DeviceId.Windows package (not served): OnWindows and the WindowsDeviceIdBuilder
// it hands to its callback, which runs only on Windows, as in the package.
using System;
using DeviceId.Windows;

namespace DeviceId
{
    public static class WindowsDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder OnWindows(this DeviceIdBuilder builder, Action<WindowsDeviceIdBuilder> windowsBuilderConfiguration)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                windowsBuilderConfiguration(new WindowsDeviceIdBuilder(builder));
            return builder;
        }
    }
}

namespace DeviceId.Windows
{
    public class WindowsDeviceIdBuilder
    {
        private readonly DeviceIdBuilder _baseBuilder;

        public WindowsDeviceIdBuilder(DeviceIdBuilder baseBuilder)
        {
            _baseBuilder = baseBuilder;
        }

        public WindowsDeviceIdBuilder AddComponent(string name, IDeviceIdComponent component)
        {
            _baseBuilder.AddComponent(name, component);
            return this;
        }
    }
}
