using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="UploadRequestLoginStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum UploadRequestLoginStatus
    {
        /// <summary>
        /// Unknown is zero so a missing value is not read as Success; keep the numbers matched to
        /// the service.
        /// </summary>
        Unknown = 0,
        Success = 1,
        InvalidUploadRequestId = 2,
        InvalidESToken = 3
    }
}
