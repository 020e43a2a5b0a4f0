// Stand-in for the DeviceId.Windows package (not served): OnWindows and the WindowsDeviceIdBuilder
// it hands to its callback. The package runs the callback only on Windows; this one runs it on any
// system and leaves it to each component to read what the system it runs on can give.
using System;
using DeviceId.Windows;

namespace DeviceId
{
    public static class WindowsDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder OnWindows(this DeviceIdBuilder builder, Action<WindowsDeviceIdBuilder> windowsBuilderConfiguration)
        {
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
