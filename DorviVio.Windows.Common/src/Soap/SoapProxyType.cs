using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="SoapProxyType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum SoapProxyType
    {
        /// <summary>
        /// Auto is zero, so an unset proxy type falls back to Auto.
        /// </summary>
        Auto = 0,
        UseSystemProxy = 1,
        UseCustomProxy = 2
    }
}
