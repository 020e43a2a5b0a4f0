/*
 * Frequency choices for notifications, serialized as a data contract in the shared schema
 * namespace, each pinned to a fixed number.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="NotificationFrequencyType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum NotificationFrequencyType : int
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Custom = 3
    }
}
