// Stand-in for the DeviceId.Windows.Wmi package (not served): AddProcessorId and
// AddSystemDriveSerialNumber. On Windows both read WMI (Win32_Processor.ProcessorId; the
// Win32_DiskDrive.SerialNumber of the disk holding the system drive). A value that cannot be read
// is null, as in the package.
using System;
using System.Management;

namespace DeviceId.Windows.Wmi
{
    public static class WmiWindowsDeviceIdBuilderExtensions
    {
        public static WindowsDeviceIdBuilder AddProcessorId(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("ProcessorId", new WmiDeviceIdComponent(() =>
                QueryFirst("SELECT ProcessorId FROM Win32_Processor", "ProcessorId")));
        }

        public static WindowsDeviceIdBuilder AddSystemDriveSerialNumber(this WindowsDeviceIdBuilder builder)
        {
            return builder.AddComponent("SystemDriveSerialNumber", new WmiDeviceIdComponent(() =>
            {
                var systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                var partition = QueryFirst($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{systemDrive}'}} WHERE ResultClass=Win32_DiskPartition", "DeviceID");
                return partition == null ? null
                    : QueryFirst($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition}'}} WHERE ResultClass=Win32_DiskDrive", "SerialNumber");
            }));
        }

        private static string QueryFirst(string query, string property)
        {
            using (var searcher = new ManagementObjectSearcher(query))
            using (var items = searcher.Get())
            {
                foreach (var item in items)
                {
                    var value = item[property]?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
            }
            return null;
        }
    }

    public class WmiDeviceIdComponent : IDeviceIdComponent
    {
        private readonly Func<string> _read;

        public WmiDeviceIdComponent(Func<string> read)
        {
            _read = read;
        }

        public string GetValue()
        {
            try
            {
                return _read();
            }
            catch
            {
                return null;
            }
        }
    }
}
