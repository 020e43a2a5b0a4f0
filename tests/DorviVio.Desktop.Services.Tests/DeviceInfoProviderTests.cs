using System;
using DorviVio.Desktop.Services.Provider;
using Xunit;

namespace DorviVio.Desktop.Services.Tests
{
    public class DeviceInfoProviderTests
    {
        [Fact]
        public void DeviceId_IsStableSerial_AndDeviceNameIsMachineName()
        {
            var deviceId = new DeviceInfoProvider().DeviceId;

            Assert.StartsWith("D", deviceId);
            Assert.True(deviceId.Length > 1);
            Assert.Equal(deviceId, new DeviceInfoProvider().DeviceId);
            Assert.Equal(Environment.MachineName, new DeviceInfoProvider().DeviceName);
        }
    }
}
