/*
 * Outcomes of a storage login as a data contract; Unknown is zero, the default for an unset value,
 * and Success is one.
 */
using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="StorageLoginStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum StorageLoginStatus
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Success = 1,
        [EnumMember]
        InvalidUsernameOrPassword = 2,
        [EnumMember]
        InvalidESToken = 3,
        [EnumMember]
        NoPermissions = 4
    }
}
