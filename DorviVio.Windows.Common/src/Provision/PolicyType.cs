/*
 * Policy scope kinds as a data contract in the schema namespace; explicit numbers keep each name
 * tied to its value.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="PolicyType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum PolicyType : int
    {
        Default = 0,
        User = 1,
        Group = 2,
        OU = 3
    }
}
