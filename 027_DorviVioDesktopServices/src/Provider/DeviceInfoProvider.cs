using DorviVio.Desktop.Core.Interface;
using DeviceId;
using DeviceId.Windows;
using DeviceId.Windows.Wmi;

namespace DorviVio.Desktop.Services.Provider
{
    public class DeviceInfoProvider : IDeviceInfoProvider
    {
        const string VM_SERIAL = "VM1234567890";

        const string DESKTOP = "Desktop";
        const string MOBILE = "Mobile";

        private bool _isUseExtendedSerial;

        private string _deviceId;
        private string _deviceType;
        private string _deviceName;
        private string _deviceSystem;

        public string DeviceType
        {
            get
            {
                if (_deviceType == null)
                {
                    _deviceType = DESKTOP;
                }
                return _deviceType;
            }
        }

        public string DeviceName
        {
            get
            {
                if (_deviceName == null)
                {
                    _deviceName = new DeviceIdBuilder()
                        .AddMachineName()
                        .UseFormatter(new DeviceIdFormatter())
                        .ToString();
                }
                return _deviceName;
            }
        }

        public string DeviceSystem
        {
            get
            {
                if (_deviceSystem == null)
                {
                    _deviceSystem = new DeviceIdBuilder()
                        .AddOsVersion()
                        .UseFormatter(new DeviceIdFormatter())
                        .ToString();
                }
                return _deviceSystem;
            }
        }
    }
}
