/*
 * Snapshot of a share login outcome: a status, device state and a set of error and feature flags
 * taken from LoginEventArgs. Most properties have private setters, so after construction only
 * IsSupportUniversalSearch and IsSupportFavourites can be changed.
 */
using DorviVio.Windows.Common.EventArgs;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Messages
{
    public class ShareLoginResultMessage
    {
        public ShareLoginStatus LoginStatus { get; private set; }
        public DeviceStatus DeviceStatus { get; private set; }
        public DeviceStatusInfo DeviceStatusInfo { get; private set; }
        public bool IsAdError { get; private set; }
        public bool IsWsUrlInvalid { get; private set; }
        public bool IsPasswordInvalid { get; private set; }
        public bool IsUsernameInvalid { get; private set; }
        public bool IsNetworkError { get; private set; }
        public bool IsUserLoggedInFromAnotherDevice { get; private set; }
        public bool IsTlsProtocolError { get; private set; }
        public bool IsSupportUniversalSearch { get; set; }
        public bool IsSupportFavourites { get; set; }

        /// <summary>
        /// The parameterless form leaves every flag false and LoginStatus, DeviceStatus and
        /// DeviceStatusInfo at their default values; only the two support flags can be set
        /// afterwards.
        /// </summary>
        public ShareLoginResultMessage() { }

        /// <summary>
        /// Copies each property one by one from e, which must be non-null.
        /// </summary>
        public ShareLoginResultMessage(LoginEventArgs e)
        {
            LoginStatus = e.LoginStatus;
            DeviceStatus = e.DeviceStatus;
            DeviceStatusInfo = e.DeviceStatusInfo;
            IsAdError = e.IsAdError;
            IsWsUrlInvalid = e.IsWsUrlInvalid;
            IsPasswordInvalid = e.IsPasswordInvalid;
            IsUsernameInvalid = e.IsUsernameInvalid;
            IsNetworkError = e.IsNetworkError;
            IsUserLoggedInFromAnotherDevice = e.IsUserLoggedInFromAnotherDevice;
            IsTlsProtocolError = e.IsTlsProtocolError;
            IsSupportUniversalSearch = e.IsSupportUniversalSearch;
            IsSupportFavourites = e.IsSupportFavourites;
        }
    }
}
