/*
 * Exposes the outcome of a login as read-only views over a SOAP handler and a login features
 * model, both captured at construction. Status properties read the handler's LoginStatus and
 * DeviceStatusInfo on each access, so they show its state at that moment rather than a snapshot.
 * Feature properties forward the model's flags one to one.
 */
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.EventArgs
{
    public class LoginEventArgs
    {
        private LoginFeaturesModel fLoginFeatures;
        private ShareSoapHandler fShareSoapHandler;

        /// <summary>
        /// Only this assembly can create it. Neither argument is checked, so a null handler or
        /// model surfaces as a NullReferenceException on the first property that reads it.
        /// </summary>
        internal LoginEventArgs ( ShareSoapHandler shareSoapHandler , LoginFeaturesModel loginFeatures )
        {
            fShareSoapHandler = shareSoapHandler;
            fLoginFeatures = loginFeatures;
        }

        public ShareLoginStatus LoginStatus => fShareSoapHandler.LoginStatus;

        /// <summary>
        /// Reads through DeviceStatusInfo, so a null info also throws here.
        /// </summary>
        public DeviceStatus DeviceStatus => fShareSoapHandler.DeviceStatusInfo.DeviceStatus;

        public DeviceStatusInfo DeviceStatusInfo => fShareSoapHandler.DeviceStatusInfo;

        /// <summary>
        /// True when single sign-on is in use and the status is anything but Success. For example,
        /// SSO with NetworkError makes both IsAdError and IsNetworkError true.
        /// </summary>
        public bool IsAdError => fShareSoapHandler.IsUseSSO &&
            fShareSoapHandler.LoginStatus != ShareLoginStatus.Success ? true : false;

        public bool IsWsUrlInvalid => fShareSoapHandler.LoginStatus == ShareLoginStatus.InvalidWsUrl;

        /// <summary>
        /// InvalidUsernameOrPassword sets both this and IsUsernameInvalid, so one status can raise
        /// two flags.
        /// </summary>
        public bool IsPasswordInvalid => fShareSoapHandler.LoginStatus == ShareLoginStatus.InvalidPassword || fShareSoapHandler.LoginStatus == ShareLoginStatus.InvalidUsernameOrPassword;

        public bool IsUsernameInvalid => fShareSoapHandler.LoginStatus == ShareLoginStatus.InvalidUsername || fShareSoapHandler.LoginStatus == ShareLoginStatus.InvalidUsernameOrPassword;

        public bool IsNetworkError => fShareSoapHandler.LoginStatus == ShareLoginStatus.NetworkError;

        public bool IsUserLoggedInFromAnotherDevice => fShareSoapHandler.LoginStatus == ShareLoginStatus.UserLoggedInFromAnotherDevice;

        public bool IsTlsProtocolError => fShareSoapHandler.LoginStatus == ShareLoginStatus.TlsProtocolError;

        public bool IsSupportUniversalSearch => fLoginFeatures.IsSupportUniversalSearch;

        public bool IsSupportFavourites => fLoginFeatures.IsSupportFavourites;

        public bool IsSupportWebEdit => fLoginFeatures.IsSupportWebEdit;

        public bool IsSupportTrackChanges => fLoginFeatures.IsSupportTrackChanges;

        public bool IsSupportWorkflows => fLoginFeatures.IsSupportWorkflows;

        /// <summary>
        /// The only nullable feature flag; a null from the model is passed straight through.
        /// </summary>
        public bool? IsSupportFRonCommonDrives => fLoginFeatures.IsSupportFRonCommonDrives;

        public bool IsSupportMergeFolders => fLoginFeatures.IsSupportMergeFolders;

        public bool IsSupportCopyFromShared => fLoginFeatures.IsSupportCopyFromShared;

        public bool IsSupportEditShareNumberOfDownloads => fLoginFeatures.IsSupportEditShareNumberOfDownloads;

        public bool IsSupportBackups => fLoginFeatures.IsSupportBackups;

        public bool IsSupportCheckedOutQuickAccess => fLoginFeatures.IsSupportCheckedOutQuickAccess;

        public bool IsSupportFolderSize => fLoginFeatures.IsSupportFolderSize;

    }
}
