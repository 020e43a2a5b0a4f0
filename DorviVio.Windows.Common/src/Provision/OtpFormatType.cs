using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Provision
{
    /// <summary>
    /// Defines the <see cref="OtpFormatType"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum OtpFormatType : int
    {
        /// <summary>
        /// The numbers travel over the wire as part of the data contract, so they must match the
        /// service's values.
        /// </summary>
        OTP = 0,
        OTP2 = 1
    }
}
