using GalsaRio.Common.Helpers.DeviceId;
using Microsoft.Win32;
using Xunit;

namespace GalsaRio.Common.Tests
{
    public class DeviceIdHelperTests
    {
        private const string ClsidKey = @"Software\Classes\CLSID\{a0ba4a75-2242-4042-ad8e-9d3d763b3f08}";

        [Fact]
        public void RegistryUniqueId_GivesStableKeysOfTheAskedLength()
        {
            bool existed = Registry.CurrentUser.OpenSubKey(ClsidKey) != null;
            try
            {
                new DeviceIdHelper(false, true).GetDeviceUniqueId(out string key, out string iv, 32, 16);
                var again = new DeviceIdHelper(false, true);
                again.GetDeviceUniqueId(out string key2, out string iv2, 32, 16);

                Assert.Equal(32, key.Length);
                Assert.Equal(16, iv.Length);
                Assert.Equal(key, key2);
                Assert.Equal(iv, iv2);
                Assert.NotEqual("12345678901234567890123456789012", key);
                Assert.StartsWith("D", again.GetDeviceSerial());
            }
            finally
            {
                if (!existed)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(ClsidKey, false);
                }
            }
        }

        [Fact]
        public void SerialVM_IsMatchedIgnoringCase()
        {
            var helper = new DeviceIdHelper();
            Assert.True(helper.IsSerialVM("vm1234567890"));
            Assert.False(helper.IsSerialVM(null));
        }
    }
}
