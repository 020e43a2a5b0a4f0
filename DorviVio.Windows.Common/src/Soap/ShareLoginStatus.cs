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

        TlsProtocolError = -633,

        // Client-side states of the SSO check and of the v13 login, which has no number of the v12
        // service for them.
        NoLogonServer = -84,
        NoKerberosTicket = -83,
        UninitializedApplication = -82,
        AdUnGoverned = -81,
        Denied = -80,
        DrivesUnasigned = -79,
        AccdisabledInfinitely = -78,
        UserNotFound = -77,
        ACC_LICENSED = -76,
        ExhaustedAttempts = -75,
        InvalidEmailFormat = -74,
        MaxNumberConnections = -73,
        TermDocusign = -72,
        OtpRequired = -71,

        // Other names of the states above, as the v13 mappings spell them.
        UnKnownError = Unknown,
        SS_SUCCESS_LOGIN = Success,
        SS_ERROR_NETWORK_ERROR = NetworkError,
        SS_ERROR_PASSWORD_EXPIRED = UserAccountPasswordExpired,
        PasswordExpired = UserAccountPasswordExpired,
        SS_ERROR_MUST_CHANGE_PASSWORD = UserMustChangePassword,
        SS_ERROR_ACCOUNT_DISABLED = UserAccountDisabled,
        Accdisabled = UserAccountDisabled,
        SS_ERROR_ACCOUNT_LOCKED = UserLocked,
        AccountLocked = UserLocked,
    }
}
