/*
 * TLS protocol choices for client apps as a data contract in the schema namespace, each name with
 * a fixed number.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="TLSProtocolForClientAppsType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum TLSProtocolForClientAppsType : int
    {
        Auto = 0,
        TLS10 = 1,
        TLS12 = 2
    }
}
