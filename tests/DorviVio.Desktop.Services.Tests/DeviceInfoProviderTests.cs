using DorviVio.Desktop.Services.Provider;
using Xunit;

namespace DorviVio.Desktop.Services.Tests
{
    public class DeviceInfoProviderTests
    {
        [Fact]
        public void DeviceId_WithoutProcessorId_IsTheVmSerial()
        {
            // Off Windows no WMI component is added, so neither a processor id nor a drive serial is read.
            Assert.Equal("DVM1234567890", new DeviceInfoProvider().DeviceId);
        }
    }
}
