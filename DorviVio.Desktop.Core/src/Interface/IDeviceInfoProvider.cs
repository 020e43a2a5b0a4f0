/*
 * Read-only contract giving the device's id, type, name and system strings.
 */
namespace DorviVio.Desktop.Core.Interface
{
    public interface IDeviceInfoProvider
    {
        string DeviceId { get; }
        string DeviceType { get; }
        string DeviceName { get; }
        string DeviceSystem { get; }
    }
}
