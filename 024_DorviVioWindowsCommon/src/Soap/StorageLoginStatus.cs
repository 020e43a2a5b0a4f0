using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="StorageLoginStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum StorageLoginStatus
    {
        /// <summary>
        /// Unknown is zero so a missing value is not taken for Success; the numbers must stay in
        /// step with the service.
        /// </summary>
        Unknown = 0,
        Success = 1,
        InvalidUsernameOrPassword = 2,
        InvalidESToken = 3,
        NoPermissions = 4
    }
}
