/*
 * Device states exchanged as a data contract in the schema namespace; Unknown is zero, so an unset
 * field reads as Unknown.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="DeviceStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum DeviceStatus
    {
        Unknown = 0,
        Active = 1,
        Pending = 2,
        Rejected = 3,
        Deactivated = 4,
        Unlicensed = 5,
        Locked = 6
    }
}
