/*
 * Supplies device identity values, each computed on first read and cached for the life of the
 * instance. The id joins "D", the processor id and the system drive serial. It can also append the
 * machine name, which comes from the DeviceName property and so shares its cache.
 */
using DorviVio.Desktop.Core.Interface;
using DeviceId;
using DeviceId.Windows;
using DeviceId.Windows.Wmi;

namespace DorviVio.Desktop.Services.Provider
{
    public class DeviceInfoProvider : IDeviceInfoProvider
    {
        /// <summary>
        /// This stands in for the processor id when the id read from the machine is empty or all
        /// zeros.
        /// </summary>
        const string VM_SERIAL = "VM1234567890";

        const string DESKTOP = "Desktop";
        const string MOBILE = "Mobile";

        /// <summary>
        /// When true, DeviceId gets "_" plus the machine name appended.
        /// </summary>
        private bool _isUseExtendedSerial;

        private string _deviceId;
        private string _deviceType;
        private string _deviceName;
        private string _deviceSystem;

        /// <summary>
        /// "D", the processor id and the system drive serial, as DeviceIdHelper (GalsaRio.Common)
        /// forms the device serial; without a processor id (virtual machine) the VM serial stands in.
        /// </summary>
        public string DeviceId
        {
            get
            {
                // The value is built once per instance; later reads return the cached string even
                // if the hardware changes.
                if (_deviceId == null)
                {
                    var processorId = new DeviceIdBuilder()
                        .OnWindows(windows => windows.AddProcessorId())
                        .UseFormatter(new DeviceIdFormatter())
                        .ToString();
                    // Trimming zeros catches ids such as "0000000000000000", which trim to "" and
                    // are replaced by VM_SERIAL.
                    if (string.IsNullOrEmpty(processorId.Trim('0')))
                    {
                        processorId = VM_SERIAL;
                    }

                    var systemDriveSerial = new DeviceIdBuilder()
                        .OnWindows(windows => windows.AddSystemDriveSerialNumber())
                        .UseFormatter(new DeviceIdFormatter())
                        .ToString();

                    // For example, processor "ABC" and drive serial "123" give "DABC123", or
                    // "DABC123_PC1" with the extended serial and machine name "PC1".
                    _deviceId = "D" + processorId + systemDriveSerial;
                    if (_isUseExtendedSerial)
                    {
                        _deviceId += "_" + DeviceName;
                    }
                }
                return _deviceId;
            }
        }

        public string DeviceType
        {
            get
            {
                if (_deviceType == null)
                {
                    // This is always "Desktop" for this provider.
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
