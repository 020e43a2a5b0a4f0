/*
 * Proxy modes as a data contract; each EnumMember attribute exposes its member under its own name
 * in the schema namespace.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="SoapProxyType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum SoapProxyType
    {
        [EnumMember]
        Auto = 0,
        [EnumMember]
        UseSystemProxy = 1,
        [EnumMember]
        UseCustomProxy = 2
    }
}
