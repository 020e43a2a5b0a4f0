namespace DorviVio.Desktop.ApiClient.Model.Auth
{
    /// <summary>
    /// Server results are negative and client-side failures positive, so the sign tells where a
    /// failure came from; keep new values on the matching side.
    /// </summary>
    public enum LoginStatus
    {
        //experimental status... Login is in progress, until the operation reaches a final one, indicating if the login was a success or not
        Unknown = 100,
        /// <summary>
        /// Zero is also the default value of an uninitialized LoginStatus.
        /// </summary>
        Success = 0,

        //not enough data provided to authenticate the user
        InvalidUsernameOrPassword = -101,
        InvalidUsername = -100,
        InvalidPassword = -104,

        UserLocked = -102,
        UserAccountDisabled = -106,
        UserDeviceLocked = -113,
        UserMustChangePassword = -103,
        UserLoggedInFromAnotherDevice = -115,
        UserAccountPasswordExpired = -107,

        //Desktop custom errors when a general error occurs, not handled by the above and not returned by the server
        InvalidWsUrl = 1,
        NetworkError = 2,

        AdError = 3,
        LoginBlocked = 4,
        TlsProtocolError = 5,

        // Further states the desktop side maps onto its SOAP login states
        UninitializedApplication,
        UserAccountPasswordExpiresInXDays,
        InvalidLicense,
        SharedDriveRevoked,
        AdUnGoverned,
        Denied,
        DrivesUnasigned,
        AccdisabledInfinitely,
        UserNotFound,
        Accdisabled,
        Licensed,
        ExhaustedAttempts,
        InvalidEmailFormat,
        MaxNumberConnections,
        TermDocusign,
        OtpRequired,
        PasswordExpired,
        AccountLocked,
        Failed_DeviceEnrolment
    }
}
