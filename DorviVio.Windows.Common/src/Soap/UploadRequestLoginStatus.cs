/*
 * Upload-request login outcomes as a data contract in the schema namespace; each EnumMember keeps
 * its name, with Unknown as the zero default.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="UploadRequestLoginStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum UploadRequestLoginStatus
    {
        [EnumMember] Unknown = 0,
        [EnumMember] Success = 1,
        [EnumMember] InvalidUploadRequestId = 2,
        [EnumMember] InvalidESToken = 3
    }
}
