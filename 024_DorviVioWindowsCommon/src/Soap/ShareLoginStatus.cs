using System.Runtime.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Defines the <see cref="ShareLoginStatus"/>.
    /// </summary>
    [DataContract(Namespace = ResourceAccess.SCHEMA_NAMESPACE)]
    public enum ShareLoginStatus
    {
        /// <summary>
        /// Codes are negative and not contiguous: most run from -100 upward, but the later members
        /// use -113, -115, -634 and -633. Keep each number exactly as the service sends it, and
        /// compare by member, never by numeric range.
        /// </summary>
        Unknown = -100,
        Success = -99,
        InvalidUsername = -98,
        InvalidPassword = -97,
        InvalidUsernameOrPassword = -96,
        InvalidLicense = -95,
        InvalidWsUrl = -94,
        NetworkError = -93,
        UserLocked = -92,
        UserLockWarning = -91,
        UserMustChangePassword = -90,
        UserAccountPasswordExpired = -89,
        UserAccountPasswordExpiresInXDays = -88,
        UserAccountDisabled = -87,
        LoginBlocked = -86,
        AdError = -85,
        UserDeviceLocked = -113,

        UserLoggedInFromAnotherDevice = -115,

        SharedDriveRevoked = -634,

        TlsProtocolError = -633
    }
}
