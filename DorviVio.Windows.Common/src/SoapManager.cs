/*
 * Routes the client's API calls to one of two backend generations and tracks the login state for
 * the UI. A detected version with a major number of 12 or less selects the legacy SOAP handler
 * fields; a higher major number makes each API property resolve the matching Soap13 handler from
 * the Autofac scope. Login status comes from two sources: the legacy share handler's OnLoginResult
 * event and the AuthApiStateChangedMessage on the messenger. Both are written into one
 * ShareLoginStatus field, and every Is* flag and error message is derived from that field. The
 * usual sequence is construction, ReInit with URL, credentials and storages, CheckWSVersion to set
 * the version, then Login. Login results, feature flags and version changes are broadcast through
 * the messenger.
 */
using Autofac;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Windows.Common.EventArgs;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging;
using DorviVio.Desktop.ApiClient.OpenApi.Model;
using GalsaRio.Common.Services;

namespace DorviVio.Windows.Common
{
    /// <summary>
    /// Soap manager
    /// </summary>
    public class SoapManager : IApiVersionProvider
    {
        /// <summary>
        /// Starts at 0.0, whose major number 0 is at most 12, so IsV12 is true and every API
        /// property returns a legacy handler until ReInit parses a version or CheckWSVersion
        /// detects one.
        /// </summary>
        private Version fVersion = new Version(0, 0);
        /// <summary>
        /// The single status behind all the Is* flags. Receive writes it for v13 messages and
        /// ShareSoapHandler_OnLoginResult writes it for v12 events, so whichever arrives last wins.
        /// The v12 Login path resets it to Unknown.
        /// </summary>
        private ShareLoginStatus fLoginStatus = ShareLoginStatus.Unknown;

        private AdSoapHandler fAdSoapHandler;
        private ShareSoapHandler fShareSoapHandler;
        private StorageSoapHandler fStorageSoapHandler;
        private SearchSoapHandler fSearchSoapHandler;
        private HistorySoapHandler fHistorySoapHandler;
        private TrackChangesSoapHandler fTrackChangesSoapHandler;
        private WorkflowsSoapHandler fWorkflowSoapHandler;
        /// <summary>
        /// Unlike the other handler fields, this one is assigned in DoInitInternal, so both
        /// constructors end up using UpdatesSoapHandler.Instance.
        /// </summary>
        private UpdatesSoapHandler fUpdatesSoapHandler;
        private BackupsSoapHandler fBackupsSoapHandler;
        /// <summary>
        /// The SSO choice stored by ReInit. Login copies it back into the share handler unless
        /// skipAd is set. IsAdOffline compares it with the handler's live flag to detect a fallback
        /// away from SSO.
        /// </summary>
        private bool fIsUseSSO;

        /// <summary>
        /// Gets the <see cref="Version"/>.
        /// </summary>
        public Version Version { get => fVersion; }

        /// <summary>
        /// Flag indicating if this is a 12v backend as we might have a 13v shareclient login that supports both versions.
        /// So version has to check from code instead of from application level.
        /// </summary>
        public bool IsV12 => fVersion.Major <= 12;

        /// <summary>
        /// Flag indicating if this is a 13v backend.
        /// </summary>
        public bool IsV13 => fVersion.Major > 12;

        /// <summary>
        /// Flag indicating if AD information is in error.
        /// </summary>
        public bool IsAdError { get => IsV12 && fShareSoapHandler.IsSso && (fLoginStatus == ShareLoginStatus.AdError || IsPasswordInvalid); }

        /// <summary>
        /// Flag indicating if ws url is in error.
        /// </summary>
        public bool IsWsUrlInvalid { get => IsFirstConnect && fLoginStatus == ShareLoginStatus.InvalidWsUrl; }

        /// <summary>
        /// Flag indicating if password is invalid.
        /// </summary>
        public bool IsPasswordInvalid { get => (fLoginStatus == ShareLoginStatus.InvalidPassword) || (fLoginStatus == ShareLoginStatus.InvalidUsernameOrPassword); }

        /// <summary>
        /// Flag indicating if username is invalid.
        /// </summary>
        public bool IsUsernameInvalid { get => (fLoginStatus == ShareLoginStatus.InvalidUsername) || (fLoginStatus == ShareLoginStatus.InvalidUsernameOrPassword); }

        /// <summary>
        /// Flag indicating if license is invalid.
        /// </summary>
        public bool IsLicenseInvalid { get => fLoginStatus == ShareLoginStatus.InvalidLicense; }

        /// <summary>
        /// Flag indicating if user account is locked.
        /// </summary>
        public bool IsUserLocked { get => (fLoginStatus == ShareLoginStatus.UserAccountDisabled) || (fLoginStatus == ShareLoginStatus.UserLocked); }

        /// <summary>
        /// Flag indicating if user account needs to change password.
        /// </summary>
        public bool IsUserMustChangePassword { get => (fLoginStatus == ShareLoginStatus.UserMustChangePassword) || (fLoginStatus == ShareLoginStatus.UserAccountPasswordExpired); }

        /// <summary>
        /// Flag indicating if user account is set to change password
        /// </summary>
        public bool IsUserMustChangePasswordInXDays { get => (fLoginStatus == ShareLoginStatus.UserAccountPasswordExpiresInXDays); }

        /// <summary>
        /// Flag indicating if user is logged in from another device.
        /// </summary>
        public bool IsUserLoggedInFromAnotherDevice { get => fLoginStatus == ShareLoginStatus.UserLoggedInFromAnotherDevice; }

        /// <summary>
        /// Flag indicating if backend work machine does not support the same security protocol as client PC.
        /// </summary>
        public bool IsTlsProtocolError { get => fLoginStatus == ShareLoginStatus.TlsProtocolError; }

        /// <summary>
        /// Flag indicating if shared drive access is revoked.
        /// </summary>
        public bool IsSharedDriveRevoked { get => fLoginStatus == ShareLoginStatus.SharedDriveRevoked; }

        /// <summary>
        /// Flag indicating if there is a network error.
        /// </summary>
        public bool IsNetworkError { get => !_networkStatusService.IsAvailable || fLoginStatus == ShareLoginStatus.NetworkError || (!IsFirstConnect && fLoginStatus == ShareLoginStatus.InvalidWsUrl); }

        /// <summary>
        /// Flag indicating if login is success.
        /// </summary>
        public bool IsLoginSuccess { get => fLoginStatus == ShareLoginStatus.Success; }

        /// <summary>
        /// Flag indicating if AD login is blocked.
        /// </summary>
        public bool IsAdLoginBlocked { get => fShareSoapHandler.IsAdLoginBlocked; }

        /// <summary>
        /// Flag indicating login is blocked.
        /// </summary>
        public bool IsLoginBlocked { get => fShareSoapHandler.IsLoginBlocked; }

        /// <summary>
        /// Flag indicating if SSO login fails while we have configured use of SSO.
        /// </summary>
        public bool IsAdOffline { get => fIsUseSSO && !fShareSoapHandler.IsUseSSO; }

        /// <summary>
        /// Flag indicating if device is locked.
        /// </summary>
        public bool IsDeviceLocked { get => fLoginStatus == ShareLoginStatus.UserDeviceLocked; }

        /// <summary>
        /// Flag indicating login status is unknown.
        /// </summary>
        public bool IsUnknown { get => fLoginStatus == ShareLoginStatus.Unknown; }

        /// <summary>
        /// SSO Fqdn Username.
        /// </summary>
        public string SsoFqdnUsername { get => fShareSoapHandler.SsoFqdnUsername; }

        /// <summary>
        /// Flag indicating the client is configured to operate with a defined url and credentials
        /// </summary>
        public bool IsConfigured { get => fStorageSoapHandler != null && !string.IsNullOrEmpty(fShareSoapHandler.SoapUrl) && (fShareSoapHandler.IsUseSSO || (fShareSoapHandler.GetLastCredentials() != null && !string.IsNullOrEmpty(fShareSoapHandler.GetLastCredentials().UserName))); }

        /// <summary>
        /// Determines if the app is online and logged in and ready for use.
        /// </summary>
        public bool IsAppOnlineAndActive => (_networkStatusService?.IsAvailable ?? false) && IsLoginSuccess;

        /// <summary>
        /// Gets the <see cref="Version"/> of the web services (WS)
        /// </summary>
        public Version WsVersion { get => IsV13 ? fVersion : fShareSoapHandler.WsVersion; }

        /// <summary>
        /// Gets the OAuth access token if not empty.
        /// </summary>
        public string AccessToken => _tokenProvider.AccessToken;

        /// <summary>
        /// Gets if this is the first connect to the server
        /// </summary>
        public bool IsFirstConnect { get; private set; }

        /// <summary>
        /// Gets if a login result has been received since the last configuration change
        /// </summary>
        public bool IsLoggedInOnce { get; private set; }

        /// <summary>
        /// Force logout other devices status.
        /// </summary>
        public bool IsForceLogoutFromOtherDevices { get => fShareSoapHandler?.IsForceLogoutFromOtherDevices ?? false; set { if (fShareSoapHandler != null) fShareSoapHandler.IsForceLogoutFromOtherDevices = value; } }

        /// <summary>
        /// Gets or sets TLS protocol configured for client apps.
        /// </summary>
        public TLSProtocolForClientAppsType TlsProtocolConfigured { get => fShareSoapHandler?.TlsProtocolConfigured ?? TLSProtocolForClientAppsType.Auto; set { if (fShareSoapHandler != null) fShareSoapHandler.TlsProtocolConfigured = value; } }

        /// <summary>
        /// Sets or gets the device serial to use on licenses.
        /// </summary>
        public string DeviceSerial { get => fShareSoapHandler.DeviceSerial; set { if (string.IsNullOrEmpty(fShareSoapHandler?.DeviceSerial)) fShareSoapHandler.DeviceSerial = value; } }

        /// <summary>
        /// Gets the <see cref="UserFullName"/>.
        /// </summary>
        public string UserFullName { get => fShareSoapHandler.UserFullName; }

        /// <summary>
        /// Gets the <see cref="LoginErrorMessage"/>.
        /// </summary>
        public string LoginErrorMessage
        {
            // Checks run in a fixed priority and the first match wins. For example,
            // InvalidUsernameOrPassword satisfies both IsPasswordInvalid and IsUsernameInvalid,
            // but the password text is returned because it is tested first.
            get
            {
                // Tested first, so an unavailable network masks every other status, even Success.
                // It also covers InvalidWsUrl once a first connect has succeeded.
                if (IsNetworkError)
                    return LocaleStrings.Instance.LoginStatusNetworkError;

                // Applies only on v12 with an SSO share handler. Because it also covers an invalid
                // password in that mode, it has to come before the plain password check.
                if (IsAdError)
                    return LocaleStrings.Instance.LoginStatusAdError;

                if (IsPasswordInvalid)
                    return LocaleStrings.Instance.LoginStatusInvalidPassword;

                if (IsUsernameInvalid)
                    return LocaleStrings.Instance.LoginStatusInvalidUsername;

                if (IsLicenseInvalid)
                    return LocaleStrings.Instance.LoginStatusInvalidLicense;

                // Reached only while IsFirstConnect is true. After the first successful connect,
                // the same status has already been returned by the network-error check above.
                if (IsWsUrlInvalid)
                    return LocaleStrings.Instance.LoginStatusInvalidWsUrl;

                if (IsUserLocked)
                    return LocaleStrings.Instance.LoginStatusUserLocked;

                if (IsUserMustChangePassword)
                    return LocaleStrings.Instance.LoginStatusUserMustChangePassword;

                if (IsUserMustChangePasswordInXDays)
                    return LocaleStrings.Instance.LoginStatusUserMustChangePasswordinXDays;

                // Uses the handler's own text when there is one. If that text is empty, evaluation
                // falls through to the later checks and can end in the generic non-success branch.
                if (IsUserLoggedInFromAnotherDevice)
                {
                    var errorMessage = fShareSoapHandler.LoginErrorMessage;

                    if (!String.IsNullOrEmpty(errorMessage))
                        return errorMessage;
                }

                if (IsSharedDriveRevoked)
                    return LocaleStrings.Instance.LoginStatusNoPermissions;

                // Reads the handler's block state rather than fLoginStatus, and is reached only
                // when none of the status-based checks above matched.
                if (IsLoginBlocked)
                    return LocaleStrings.Instance.LoginStatusBlockLogin;

                // Catches every remaining non-success status, such as Unknown,
                // UninitializedApplication, TlsProtocolError or UserDeviceLocked. It returns the
                // handler's raw text with a prefix, or an empty string when the handler has no
                // text.
                if (!IsLoginSuccess)
                {
                    var errorMessage = fShareSoapHandler.LoginErrorMessage;

                    if (string.IsNullOrEmpty(errorMessage))
                        errorMessage = "";
                    else
                        errorMessage = "Unexpected backend response: " + errorMessage;

                    return errorMessage;
                }

                // A successful login with no earlier match yields an empty string, meaning there
                // is no error to show.
                return "";
            }
        }

        /// <summary>
        /// Builds on LoginErrorMessage and replaces two of its results with UI wording. For
        /// example, status Unknown with no handler text gives an empty LoginErrorMessage, and the
        /// check below turns that into the generic access error.
        /// </summary>
        public string LoginErrorMessageForUI
        {
            get
            {
                var errorMessage = LoginErrorMessage;

                // The equality test works because LoginErrorMessage returns these same localized
                // strings unchanged for the network and bad-URL cases.
                if (errorMessage == LocaleStrings.Instance.LoginStatusNetworkError)
                {
                    errorMessage = LocaleStrings.Instance.GenericWSAccessError;
                }
                else if (errorMessage == LocaleStrings.Instance.LoginStatusInvalidWsUrl)
                {
                    errorMessage = LocaleStrings.Instance.InvalidWSUrl;
                }

                // Guarantees non-empty text for any failed or pending login, while a successful
                // login with no error still returns an empty string.
                if (string.IsNullOrEmpty(errorMessage) && !IsLoginSuccess)
                {
                    errorMessage = LocaleStrings.Instance.GenericWSAccessError;
                }

                return errorMessage;
            }
        }

        /// <summary>
        /// Every API property tests IsV13 on each access and, on v13, calls Resolve each time. The
        /// object returned therefore follows the current fVersion, while a caller that stored an
        /// earlier reference keeps the handler for the old backend. On v12, the auth, user, share,
        /// file-request, manage, checked-out and operations interfaces all map to the one share
        /// handler.
        /// </summary>
        public IAuthApi AuthApi => IsV13 ? _resolver.Resolve<Soap13.ShareSoapHandler>() : fShareSoapHandler;

        public IUserApi UserApi  => IsV13 ? _resolver.Resolve<Soap13.ShareSoapHandler>() : fShareSoapHandler;

        /// <summary>
        /// On v12, drives, file versions, files, favorites, recycle bin and shared paths are all
        /// served by the storage handler.
        /// </summary>
        public IApiDrivesProvider ApiDrivesProvider => IsV13 ? _resolver.Resolve<Soap13.ApiDrivesProvider>() : fStorageSoapHandler;

        public IFileVersionsApi FileVersionsApi => IsV13 ? _resolver.Resolve<Soap13.StorageSoapHandler>() : fStorageSoapHandler;
        
        public IDriveFilesApi DriveFilesApi => IsV13 ? _resolver.Resolve<Soap13.StorageSoapHandler>() : fStorageSoapHandler;

        public IShareApi ShareApi => IsV13 ? _resolver.Resolve<Soap13.ShareSoapHandler>() : fShareSoapHandler;

        public IFileRequestApi FileRequestApi => IsV13 ? _resolver.Resolve<Soap13.ShareSoapHandler>() : fShareSoapHandler;

        public IManageApi ManageApi => IsV13 ? _resolver.Resolve<Soap13.ShareSoapHandler>() : fShareSoapHandler;

        public IUpdatesApi UpdateApi => IsV13 ? _resolver.Resolve<Soap13.UpdatesSoapHandler>() : fUpdatesSoapHandler;

        public IFavoritesApi FavoritesApi => IsV13 ? _resolver.Resolve<Soap13.FavoritesApiHandler>() : fStorageSoapHandler;

        public IHistoryApi HistoryApi => IsV13 ? _resolver.Resolve<Soap13.HistoryApiHandler>() : fHistorySoapHandler;

        public IMonitorApi MonitorApi => IsV13 ? _resolver.Resolve<Soap13.MonitorApiHandler>() : fTrackChangesSoapHandler;

        public ICheckedOutApi CheckedOutApi => IsV13 ? _resolver.Resolve<Soap13.CheckedOutApiHandler>() : fShareSoapHandler;

        public IRecycleBinApi RecycleBinApi => IsV13 ? _resolver.Resolve<Soap13.RecycleBinApiHandler>() : fStorageSoapHandler;

        public ISearchApi SearchApi => IsV13 ? _resolver.Resolve<Soap13.SearchApiHandler>() : fSearchSoapHandler;

        public IOperationsApi OperationsApi => IsV13 ? _resolver.Resolve<Soap13.OperationsApiHandler>() : fShareSoapHandler;

        public ISharedPathApi SharedPathApi => IsV13 ? _resolver.Resolve<Soap13.SharedPathApiHandler>() : fStorageSoapHandler;

        /// <summary>
        /// Resolved from the scope whatever the backend version is.
        /// </summary>
        public ILoginStatusProvider LoginStatusProvider => _resolver.Resolve<ILoginStatusProvider>();

        #region SingleTone stuff

        /// <summary>
        /// Gets the instance <see cref="SoapManager"/>
        /// </summary>
        public static SoapManager Instance
        {
            // Assigned only by the first constructor and only while it is still null, so the first
            // instance built that way stays the static instance. The second constructor never
            // assigns it.
            get;
            private set;
        }

        #endregion

        private ILogger<SoapManager> _logger;
        private ILifetimeScope _resolver;
        private IMessenger _messenger;
        private ITokenProvider _tokenProvider;
        private NetworkStatusService _networkStatusService;

        /// <summary>
        /// Stores the services, takes the process-wide handler singletons, subscribes to auth
        /// messages and wires the handler events in DoInitInternal. Only then does it publish
        /// itself as Instance.
        /// </summary>
        public SoapManager(
            NetworkStatusService networkStatusService,
            ITokenProvider tokenProvider,
            IMessenger messenger,
            ILifetimeScope resolver,
            ILogger<SoapManager> logger)
        {
            _networkStatusService = networkStatusService;
            _tokenProvider = tokenProvider;
            _messenger = messenger;
            _logger = logger;
            _resolver = resolver;

            // These are the shared singleton handlers, so any other user of the same Instances
            // sees the settings ReInit applies to them.
            fShareSoapHandler = ShareSoapHandler.Instance;
            fAdSoapHandler = AdSoapHandler.Instance;
            fStorageSoapHandler = StorageSoapHandler.Instance;
            fSearchSoapHandler = SearchSoapHandler.Instance;
            fHistorySoapHandler = HistorySoapHandler.Instance;
            fTrackChangesSoapHandler = TrackChangesSoapHandler.Instance;
            fWorkflowSoapHandler = WorkflowsSoapHandler.Instance;
            fBackupsSoapHandler = BackupsSoapHandler.Instance;

            // Subscribes to v13 auth state changes, which feed fLoginStatus alongside the v12
            // OnLoginResult event.
            messenger.Register<DorviVio.Desktop.ApiClient.Message.AuthApiStateChangedMessage>(this, Receive);
            
            DoInitInternal();

            if (Instance == null)
                Instance = this;
        }

        /// <summary>
        /// Builds a private handler set around the given share handler instead of using the
        /// singletons. Every secondary handler is linked to the new storage handler and to the
        /// share handler. The updates handler still comes from its singleton via DoInitInternal.
        /// </summary>
        public SoapManager(
            NetworkStatusService networkStatusService,
            ITokenProvider tokenProvider,
            IMessenger messenger,
            ILifetimeScope resolver,
            ILogger<SoapManager> logger,
            ShareSoapHandler shareSoap)
        {
            _networkStatusService = networkStatusService;
            _tokenProvider = tokenProvider;
            _messenger = messenger;
            _logger = logger;
            _resolver = resolver;

            fShareSoapHandler = shareSoap;

            // Takes the AD handler from the supplied share handler, so the caller must have
            // attached one beforehand.
            fAdSoapHandler = fShareSoapHandler.AdSoapHandler;
            // The storage handler is created first because the search, history, track-changes,
            // workflow and backup handlers below all link to it.
            fStorageSoapHandler = new StorageSoapHandler(_networkStatusService);
            fStorageSoapHandler.ShareSoapHandler = fShareSoapHandler;
            
            fSearchSoapHandler = new SearchSoapHandler(_networkStatusService);
            fSearchSoapHandler.StorageSoapHandler = fStorageSoapHandler;
            fSearchSoapHandler.ShareSoapHandler = fShareSoapHandler;

            fHistorySoapHandler = new HistorySoapHandler(_networkStatusService);
            fHistorySoapHandler.StorageSoapHandler = fStorageSoapHandler;
            fHistorySoapHandler.ShareSoapHandler = fShareSoapHandler;

            fTrackChangesSoapHandler = new TrackChangesSoapHandler(_networkStatusService);
            fTrackChangesSoapHandler.StorageSoapHandler = fStorageSoapHandler;
            fTrackChangesSoapHandler.ShareSoapHandler = fShareSoapHandler;

            fWorkflowSoapHandler = new WorkflowsSoapHandler(_networkStatusService);
            fWorkflowSoapHandler.StorageSoapHandler = fStorageSoapHandler;
            fWorkflowSoapHandler.ShareSoapHandler = fShareSoapHandler;
            
            fBackupsSoapHandler = new BackupsSoapHandler(_networkStatusService);
            fBackupsSoapHandler.StorageSoapHandler = fStorageSoapHandler;
            fBackupsSoapHandler.ShareSoapHandler = fShareSoapHandler;

            messenger.Register<DorviVio.Desktop.ApiClient.Message.AuthApiStateChangedMessage>(this, Receive);

            DoInitInternal();
        }

        /// <summary>
        /// Translates the v13 LoginStatus into the ShareLoginStatus member with the same name. Any
        /// value not listed falls back to Unknown, which makes IsUnknown true and sends
        /// LoginErrorMessage to its last branch.
        /// </summary>
        public void Receive(DorviVio.Desktop.ApiClient.Message.AuthApiStateChangedMessage message)
        {
            fLoginStatus = message.LoginStatus switch
            {
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.Success => ShareLoginStatus.Success,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UninitializedApplication => ShareLoginStatus.UninitializedApplication,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserAccountPasswordExpiresInXDays => ShareLoginStatus.UserAccountPasswordExpiresInXDays,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.InvalidWsUrl => ShareLoginStatus.InvalidWsUrl,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.InvalidUsername => ShareLoginStatus.InvalidUsername,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.InvalidPassword => ShareLoginStatus.InvalidPassword,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.InvalidUsernameOrPassword => ShareLoginStatus.InvalidUsernameOrPassword,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.InvalidLicense => ShareLoginStatus.InvalidLicense,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.AdError => ShareLoginStatus.AdError,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserAccountDisabled => ShareLoginStatus.UserAccountDisabled,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserAccountPasswordExpired => ShareLoginStatus.UserAccountPasswordExpired,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserMustChangePassword => ShareLoginStatus.UserMustChangePassword,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserLocked => ShareLoginStatus.UserLocked,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserLoggedInFromAnotherDevice => ShareLoginStatus.UserLoggedInFromAnotherDevice,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.NetworkError => ShareLoginStatus.NetworkError,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.TlsProtocolError => ShareLoginStatus.TlsProtocolError,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.UserDeviceLocked => ShareLoginStatus.UserDeviceLocked,
                DorviVio.Desktop.ApiClient.Model.Auth.LoginStatus.SharedDriveRevoked => ShareLoginStatus.SharedDriveRevoked,
                _ => ShareLoginStatus.Unknown,
            };

            // Every feature is enabled except the twelfth argument. In the v12 call in
            // ShareSoapHandler_OnLoginResult, that position holds IsSupportWebEdit.
            var features = new LoginFeaturesModel(true, true, true, true, true, true, true, true, true, true, true, false);

            // Sends the current fVersion, which is still 0.0 if this message arrives before any
            // version has been set.
            _messenger.Send(new LoginFeaturesMessage(features, Version));
        }

        /// <summary>
        /// Runs once per constructor. Each call adds another += subscription, so calling it a
        /// second time would make each login result publish its messages twice.
        /// </summary>
        private void DoInitInternal()
        {
            #region other soaps

            fUpdatesSoapHandler = UpdatesSoapHandler.Instance;

            #endregion


            // Subscriptions are added only for handlers that are present.
            if (fShareSoapHandler != null)
            {
                fShareSoapHandler.OnLoginResult += ShareSoapHandler_OnLoginResult;
            }

            if (fStorageSoapHandler != null)
            {
                fStorageSoapHandler.OnStorageLoginResult += StorageSoapHandler_OnStorageLoginResult;
            }
        }

        /// <summary>
        /// Relays the storage handler's login result to messenger subscribers unchanged.
        /// </summary>
        private void StorageSoapHandler_OnStorageLoginResult(StorageInfo obj)
        {
            this._messenger.Send(new StorageLoginResultMessage(obj));
        }

        /// <summary>
        /// Handles the v12 login result: it copies the handler's status, syncs the storage
        /// handler's SSO flag, then broadcasts the raw result and the feature flags reported by the
        /// backend.
        /// </summary>
        private void ShareSoapHandler_OnLoginResult(LoginEventArgs e)
        {
            fLoginStatus = fShareSoapHandler.LoginStatus;
            // Uses the share handler's live SSO flag, which is false after a Login with skipAd
            // even when fIsUseSSO is true.
            fStorageSoapHandler.IsUseSSO = fShareSoapHandler.IsUseSSO;
            this._messenger.Send(new ShareLoginResultMessage(e));
            var features = new LoginFeaturesModel(e.IsSupportUniversalSearch, 
                e.IsSupportFavourites, e.IsSupportTrackChanges,
                e.IsSupportWorkflows, e.IsSupportFRonCommonDrives,
                e.IsSupportMergeFolders,
                e.IsSupportCopyFromShared,
                e.IsSupportEditShareNumberOfDownloads, e.IsSupportBackups,
                e.IsSupportCheckedOutQuickAccess,
                e.IsSupportFolderSize,
                e.IsSupportWebEdit);
            _messenger.Send(new LoginFeaturesMessage(features, Version));

            // IsLoggedInOnce becomes true on any result, success or failure. IsFirstConnect is
            // cleared only when the event's own device status reports Success.
            IsLoggedInOnce = true;
            if (IsFirstConnect && e.DeviceStatusInfo.LoginStatus == ShareLoginStatus.Success)
                IsFirstConnect = false;
        }

        #region Methods

        /// <summary>
        /// Reinit the manager, used when user changes the configuration.
        /// </summary>
        /// <returns>True or false as success value.</returns>
        public bool ReInit(string wsUrl, string username, string password, bool useSso, bool isOAuth, List<StorageInfo> storages, string version)
        {
            // Returns true only when the configuration actually changed. It returns false when
            // nothing changed or when validation throws. The storage list and the updates handler
            // are applied even when nothing changed.
            var success = false;
            try
            {
                _logger.LogDebug("version - {0}, wsUrl - {1}, username - {2}, useSso - {3}", version, wsUrl, username, useSso);

                // These checks throw before any state is touched; the catch below logs the error
                // and ReInit returns false.
                if (String.IsNullOrEmpty(wsUrl))
                    throw new Exception("Invalid WebService URL, cannot be empty !");

                // With SSO, an empty username or password is accepted and passed on as is.
                if (String.IsNullOrEmpty(username) && !useSso)
                    throw new Exception("Invalid Username, cannot be empty !");

                if (String.IsNullOrEmpty(password) && !useSso)
                    throw new Exception("Invalid Password, cannot be empty !");

                // If the version string is null or unparsable, fVersion keeps its current value
                // until CheckWSVersion assigns a real version.
                if (Version.TryParse(version, out var parsedVersion))
                    fVersion = parsedVersion;

                var shareSoapHandler = this.fShareSoapHandler;
                var sharewebServiceSoapClient = this.fStorageSoapHandler;
                var searchwebServiceSoapClient = this.fSearchSoapHandler;
                var historywebServiceSoapClient = this.fHistorySoapHandler;
                var trackChangesSoapClient = this.fTrackChangesSoapHandler;
                var workflowwebServiceSoapClient = this.fWorkflowSoapHandler;
                var backupswebServiceSoapClient = this.fBackupsSoapHandler;

                var previousCredentials = shareSoapHandler.GetLastCredentials();

                // A change is the URL, the SSO flag or the OAuth flag differing. For plain
                // credential logins it is also a differing username or password compared with the
                // stored credentials. Example: same URL and flags, stored credentials with user
                // "a" and password "x", new password "y": the result is true. Under SSO or OAuth
                // the credential comparison is skipped entirely.
                success = wsUrl != shareSoapHandler.SoapUrl ||
                    shareSoapHandler.IsUseSSO != useSso ||
                    shareSoapHandler.IsOAuth != isOAuth ||
                    (!useSso && !isOAuth && previousCredentials != null &&
                    (username != previousCredentials?.UserName || password != previousCredentials?.Password));

                if (success)
                {
                    fIsUseSSO = useSso;

                    var adSoapHandlerLocal = this.fAdSoapHandler;
                    // The AD handler is initialized first because the share and storage handlers
                    // receive a reference to it below.
                    adSoapHandlerLocal.Init(wsUrl);

                    // init values first in v12 mode
                    shareSoapHandler.ResetToken();
                    // The token is cleared before the share handler is pointed at the new URL and
                    // given new credentials.
                    shareSoapHandler.Init(wsUrl);
                    shareSoapHandler.AdSoapHandler = adSoapHandlerLocal;
                    // Credentials are stored even under SSO, possibly with empty strings.
                    shareSoapHandler.SetCredentials(new NetworkCredential(username, password));
                    shareSoapHandler.IsUseSSO = useSso;
                    shareSoapHandler.IsOAuth = isOAuth;

                    sharewebServiceSoapClient.Init(wsUrl);
                    sharewebServiceSoapClient.IsUseSSO = useSso;
                    sharewebServiceSoapClient.AdSoapHandler = adSoapHandlerLocal;
                    sharewebServiceSoapClient.ShareSoapHandler = shareSoapHandler;

                    // Drops the old URL's storages. They are refilled below only when the caller
                    // passes a non-null list.
                    sharewebServiceSoapClient.RemoveAllStorages();

                    searchwebServiceSoapClient.Init(wsUrl);
                    searchwebServiceSoapClient.StorageSoapHandler = sharewebServiceSoapClient;
                    searchwebServiceSoapClient.ShareSoapHandler = shareSoapHandler;

                    historywebServiceSoapClient.Init(wsUrl);
                    historywebServiceSoapClient.StorageSoapHandler = sharewebServiceSoapClient;
                    historywebServiceSoapClient.ShareSoapHandler = shareSoapHandler;

                    trackChangesSoapClient.Init(wsUrl);
                    trackChangesSoapClient.StorageSoapHandler = sharewebServiceSoapClient;
                    trackChangesSoapClient.ShareSoapHandler = shareSoapHandler;

                    workflowwebServiceSoapClient.Init(wsUrl);
                    workflowwebServiceSoapClient.StorageSoapHandler = sharewebServiceSoapClient;
                    workflowwebServiceSoapClient.ShareSoapHandler = shareSoapHandler;

                    backupswebServiceSoapClient.Init(wsUrl);
                    backupswebServiceSoapClient.StorageSoapHandler = sharewebServiceSoapClient;
                    backupswebServiceSoapClient.ShareSoapHandler = shareSoapHandler;

                    // make sure this one follows name as ad login must be first as per logic of sharewebServiceSoapClient
                    adSoapHandlerLocal.ShareSoapHandler = shareSoapHandler;

                    // Marks a fresh configuration. While IsFirstConnect is true, InvalidWsUrl is
                    // reported as a bad URL rather than as a network error, until a login
                    // succeeds.
                    IsFirstConnect = true;
                    IsLoggedInOnce = false;
                }

                // Both the v12 storage handler and the container's drives provider are emptied,
                // and then each receives its own clone of every storage.
                if (storages != null)
                {
                    // Resolved directly from the scope rather than through the version-dependent
                    // ApiDrivesProvider property, so the scope's registration decides which
                    // provider this is.
                    var apiDrivesProvider = _resolver.Resolve<IApiDrivesProvider>();
                    apiDrivesProvider.RemoveAllStorages();
                    sharewebServiceSoapClient.RemoveAllStorages();

                    foreach (var item in storages)
                    {
                        // create a bunch of clones so to avoid threading issues
                        sharewebServiceSoapClient.AddStorage((StorageInfo)item.Clone());
                        apiDrivesProvider.AddStorage((StorageInfo)item.Clone());
                    }
                }

                // Runs whether or not the configuration changed, so the updates handler always
                // follows the latest URL.
                fUpdatesSoapHandler.ReInit(wsUrl);

                // To always try with Auto protocol on network errors that might be due to protocol incompatibilities.
                TlsProtocolConfigured = TLSProtocolForClientAppsType.Auto;
            }
            catch (Exception ex)
            {
                _logger.LogError("", ex);
            }

            // success is assigned before the re-initialization steps. If one of those steps
            // throws, the method still returns true even though setup stopped partway.
            return success;
        }

        /// <summary>
        /// Always acts on the v12 share handler, even when the backend is v13.
        /// </summary>
        public void ResetBlockLogin()
        {
            fShareSoapHandler.ResetBlockLogin();
        }

        /// <summary>
        /// Passes the combined status value straight to the v12 share handler.
        /// </summary>
        public void SetLastLoginStatus(int loginAndDeviceStatus)
        {
            fShareSoapHandler.SetLastLoginStatus(loginAndDeviceStatus);
        }

        /// <summary>
        /// Sets the credentials
        /// </summary>
        /// <param name="credentials">Credentials to set</param>
        public void SetCredentials(NetworkCredential credentials)
        {
            // Only the v12 share handler receives these credentials.
            this.fShareSoapHandler.SetCredentials(credentials);
        }

        /// <summary>
        /// Login.
        /// </summary>
        /// <returns>True or false as login status</returns>
        public bool Login(bool skipAd = false, bool forceLogout = false)
        {
            // On v13, success only means Authenticate completed without throwing; the detailed
            // status arrives later via AuthApiStateChangedMessage. skipAd has no effect on that
            // path.
            bool success = false;

            if (IsV13)
            {
                try
                {
                    var apiClient = _resolver.Resolve<IAuthApiClient>();
                    // Blocking with Wait wraps any failure in an AggregateException, which the
                    // general catch below turns into false.
                    apiClient.Authenticate(forceLogout).Wait(); // Could be made async.
                    success = true;
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            else
            {
                // Clears the previous status so the flags do not report it while the v12 login
                // runs. The OnLoginResult event then sets the new status.
                fLoginStatus = ShareLoginStatus.Unknown;

                var shareSoapHandler = this.fShareSoapHandler;

                // skipAd forces a non-SSO attempt. If SSO is configured, IsAdOffline becomes true
                // as a result.
                if (skipAd)
                    shareSoapHandler.IsUseSSO = false;
                else
                    shareSoapHandler.IsUseSSO = fIsUseSSO;

                // Goes through the property, which writes the value to the share handler only when
                // one exists.
                IsForceLogoutFromOtherDevices = forceLogout;

                success = shareSoapHandler.DoLogin();
                if (success)
                {
                    // Mirrors the SSO mode that actually succeeded onto the storage handler.
                    fStorageSoapHandler.IsUseSSO = shareSoapHandler.IsUseSSO;
                }
            }

            return success;
        }

        /// <summary>
        /// Logout
        /// </summary>
        /// <returns>True or false as success value.</returns>
        public bool Logout()
        {
            // Routed through UserApi, so it uses the handler for the current backend version, and
            // it blocks until the sign-out task finishes.
            var result = UserApi.Singout().Result;

            // Returns false for a null result, an unsuccessful call, or a payload that is null or
            // false.
            if (!(result?.IsSuccess == true))
                return false;

            return result?.Result ?? false;
        }

        /// <summary>
        /// Gets the account status.
        /// </summary>
        /// <returns><see cref="ShareAccountStatus"/> object instance</returns>
        public ShareAccountStatus GetAccountStatus()
        {
            try
            {
                // Always queries the v12 share handler. Result.Result blocks on the task and then
                // reads its payload.
                var result = fShareSoapHandler.GetAccountStatus();

                var status = result.Result.Result;
                return status;
            }
            catch (Exception ex)
            {
                // Any failure, including one raised while blocking, is logged and turned into a
                // status object with LoginStatus Unknown.
                _logger.LogError("", ex);
                return new ShareAccountStatus { LoginStatus = ShareLoginStatus.Unknown };
            }
        }

        /// <summary>
        /// Gets the default settings
        /// </summary>
        /// <returns><see cref="Policy"/> object instance or null if operation fails</returns>
        public async Task<Policy> GetDefaultConfig()
        {
            try
            {
                // Always asks the v12 share handler; any exception yields null.
                var status = await fShareSoapHandler.GetDefaultSettings();

                return status;
            }
            catch (Exception ex)
            {
                _logger.LogError("", ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the device status
        /// </summary>
        public void GetDeviceStatus()
        {
            // Returns nothing; whatever the share handler does with the response stays inside it.
            fShareSoapHandler.GetDeviceStatus();
        }

        /// <summary>
        /// Gets permissions for this user on storage
        /// </summary>
        /// <returns>Permissions flags.</returns>
        public string GetStoragePermissions(string storagePath, string storageName)
        {
            try
            {
                // The result is encoded as a semicolon-separated string. Success gives "0;"
                // followed by the permissions. A SoapHandlerException with code 5 gives
                // "5;message;details". Any other exception gives null.
                var result = fStorageSoapHandler.GetPermissions(storagePath, storageName);

                var status = "0;" + result.Result;
                return status;
            }
            catch (Exception ex)
            {
                _logger.LogError("", ex);
                String status = null;
                if (ex is SoapHandlerException)
                {
                    var error = ex as SoapHandlerException;
                    status = error.ErrorCode.ToString() + ";" + error.ErrorMessage + ";" + error.ErrorDetails;
                }
                return status;
            }
        }

        #endregion

        /// <summary>
        /// Set use proxy server.
        /// </summary>
        /// <param name="proxyType">Proxy type <see cref="SoapProxyType"/></param>
        /// <param name="proxyUrl">Proxy URL</param>
        /// <param name="useDefaultCredentials">Flag if we use windows credentials for proxy server</param>
        /// <param name="proxyUsername">Proxy username</param>
        /// <param name="proxyPassword">Proxy password</param>
        public void SetUseProxy(SoapProxyType proxyType, string proxyUrl, bool useDefaultCredentials, string proxyUsername, string proxyPassword)
        {
            // Pushes the same proxy settings into the AD, share, storage and updates handlers.
            fAdSoapHandler.SetUseProxy(proxyType, proxyUrl, useDefaultCredentials, proxyUsername, proxyPassword);
            fShareSoapHandler.SetUseProxy(proxyType, proxyUrl, useDefaultCredentials, proxyUsername, proxyPassword);
            fStorageSoapHandler.SetUseProxy(proxyType, proxyUrl, useDefaultCredentials, proxyUsername, proxyPassword);
            fUpdatesSoapHandler.SetUseProxy(proxyType, proxyUrl, useDefaultCredentials, proxyUsername, proxyPassword);

            // To always try with Auto protocol as a blind protocol upgrade/downgrade upon a network error.
            TlsProtocolConfigured = TLSProtocolForClientAppsType.Auto;
        }

        /// <summary>
        /// Gets the web proxy object instance
        /// </summary>
        /// <param name="defaultProxy">Default proxy instance</param>
        /// <returns>Proxy instance</returns>
        public IWebProxy GetProxy(IWebProxy defaultProxy)
        {
            // Returns the proxy of the first non-null handler in the order share, AD, storage,
            // updates, or null if all are null. Example: share is null and AD is set, so AD's
            // proxy is returned.
            return fShareSoapHandler == null ? fAdSoapHandler == null ? fStorageSoapHandler == null ? fUpdatesSoapHandler == null ? null : fUpdatesSoapHandler.GetProxy(defaultProxy) : fStorageSoapHandler.GetProxy(defaultProxy) : fAdSoapHandler.GetProxy(defaultProxy) : fShareSoapHandler.GetProxy(defaultProxy);
        }

        #region Network communication

        /// <summary>
        /// Checks the version of WS
        /// </summary>
        /// <returns>The version of the WS</returns>
        public Version CheckWSVersion()
        {
            // Probes for a v13 backend first and falls back to the v12 probe only when the result
            // is not v13. A failed probe leaves the version at 0.0. ApiVersionChangedMessage is
            // sent only when the value differs from the one before the call.
            try
            {
                _logger.LogInformation("Start");

                Version oldVersion = fVersion;

                _logger.LogDebug("Checking for V13 version...");

                var apiClient = _resolver.Resolve<IApiClient>();
                // The continuation handles the faulted case itself, so a failed probe does not
                // make Wait throw here. fVersion is written inside the continuation before Wait
                // returns.
                apiClient.GetVersion().ContinueWith(result =>
                {
                    if (result.IsFaulted)
                    {
                        _logger.LogDebug("Error detecting v13 backend - {0}.", result.Exception.Message);
                        fVersion = new Version(0, 0);
                    }
                    else
                    {
                        _logger.LogDebug("V13 backend detected - {0}.", result.Result?.ToString());
                        fVersion = result.Result;
                    }
                }).Wait();

                // Reached when the v13 probe failed (version 0.0) or reported a major number of 12
                // or less.
                if (!IsV13)
                {
                    _logger.LogDebug("Checking for V12 version...");

                    try
                    {
                        fVersion = fShareSoapHandler.GetVersion();
                        _logger.LogDebug("V12 backend detected  - {0}", fVersion.ToString());
                    }
                    catch (Exception ex)
                    {
                        _logger.LogDebug("Error detecting v12 backend - {0}.", ex.Message);
                        fVersion = new Version(0, 0);
                    }
                }

                if (oldVersion != fVersion)
                {
                    // The flag marks a crossing of the 12/13 boundary. Old 12.x to new 13.0 gives
                    // true. Old 13.1 falling back to 0.0 after failed probes also gives true. Old
                    // 0.0 to new 12.x gives false, but the message is still sent.
                    bool major12to13 = (oldVersion.Major < 13 && fVersion.Major >= 13);
                    bool major13to12 = (oldVersion.Major >= 13 && fVersion.Major < 13);
                    _messenger.Send(new ApiVersionChangedMessage(fVersion, major12to13 || major13to12));
                }

                return fVersion;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }

            // When an exception escapes, whatever fVersion holds at that point is returned,
            // possibly a value set by a probe that already completed.
            return fVersion;
        }

        #endregion

        /// <summary>
        /// Maps four device states to localized text; any other state yields an empty string.
        /// </summary>
        public static string GetDeviceStatusMessage(DeviceStatus devStatus)
        {
            if (devStatus == DeviceStatus.Pending)
            {
                return LocaleStrings.Instance.PendingDevice;
            }
            else if (devStatus == DeviceStatus.Deactivated)
            {
                return LocaleStrings.Instance.DeactivatedDevice;
            }
            else if (devStatus == DeviceStatus.Locked)
            {
                return LocaleStrings.Instance.LockedDevice;
            }
            else if (devStatus == DeviceStatus.Unlicensed)
            {
                return LocaleStrings.Instance.UnlicensedDevice;
            }

            return "";
        }

        public static string GetLoginStatusMessage(DeviceStatusInfo loginStatus)
        {
            return "";
        }

        /// <summary>
        /// Check whether the version of WS is 7.2.3 or greater.     
        /// </summary>
        /// <returns></returns>
        public bool IsVersion_7_2_3()
        {
            return WsVersion != null && WsVersion >= new Version(7, 2, 3);
        }

        public bool IsVersion_7_2_2()
        {
            return WsVersion != null && WsVersion >= new Version(7, 2, 2);
        }

        public bool IsVersion_7_1_1()
        {
            return WsVersion != null && WsVersion >= new Version(7, 1, 1);
        }

        public bool IsVersion_8_0_1()
        {
            return WsVersion != null && WsVersion >= new Version(8, 0, 1);
        }

        public bool IsVersion_8_0_1_3()
        {
            // An undefined revision of -1 is lower than 3, so a version reported as 8.0.1 fails
            // this check while still passing IsVersion_8_0_1.
            return WsVersion != null && WsVersion >= new Version(8, 0, 1, 3);
        }

        public bool IsVersion_8_1_0()
        {
            return WsVersion != null && WsVersion >= new Version(8, 1, 0);
        }

        public bool IsVersion_8_1_0_1500()
        {
            // Same rule: 8.1.0 or 8.1.0.1499 fails, while 8.1.0.1500 or 8.1.1 passes.
            return WsVersion != null && WsVersion >= new Version(8, 1, 0, 1500);
        }

        public bool IsVersion_8_1_1()
        {
            return WsVersion != null && WsVersion >= new Version(8, 1, 1);
        }

        public bool IsVersion_9_0_1()
        {
            return WsVersion != null && WsVersion >= new Version(9, 0, 1);
        }

        public bool IsVersion_9_1_1()
        {
            return WsVersion != null && WsVersion >= new Version(9, 1, 1);
        }

        public bool IsVersion_9_2_0()
        {
            return WsVersion != null && WsVersion >= new Version(9, 2, 0);
        }

        public bool IsVersion_9_2_1()
        {
            return WsVersion != null && WsVersion >= new Version(9, 2, 1);
        }

        public bool IsVersion_10_1_0_3498()
        {
            // Needs revision 3498 or more on 10.1.0. Any 10.1.1 or higher version passes, whatever
            // its revision.
            return WsVersion != null && WsVersion >= new Version(10, 1, 0, 3498);
        }
    }
}
