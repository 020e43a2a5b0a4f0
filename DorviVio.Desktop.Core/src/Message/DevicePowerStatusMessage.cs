/*
 * Immutable message carrying one DevicePowerStatus, set in the constructor and read-only
 * afterward.
 */
using DorviVio.Desktop.Core.Model;

namespace DorviVio.Desktop.Core.Message
{
    public class DevicePowerStatusMessage
    {
        public DevicePowerStatus Status { get; }

        public DevicePowerStatusMessage(DevicePowerStatus status)
        {
            Status = status;
        }
    }
}
