/*
 * Exposes the device's current power or session state as DevicePowerStatus.
 */
using DorviVio.Desktop.Core.Message;
using DorviVio.Desktop.Core.Model;

namespace DorviVio.Desktop.Core.Interface
{
    public interface IDevicePowerStatusProvider
    {
        DevicePowerStatus Status { get; }
    }
}
