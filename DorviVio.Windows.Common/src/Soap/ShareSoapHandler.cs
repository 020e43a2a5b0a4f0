/*
 * Client side of a file-sharing web service: it logs in, holds the session token and secure-login
 * keys, and turns each share, file-request, storage, operation, favourites and OAuth action into a
 * SOAP call built from that state. Most public calls first run GetToken, which logs in on demand,
 * and send the token in the request only when the session is not a secure login. A secure login
 * instead sends Token, SecretToken, ServerKey and a rising TrackId through GetAuthData. Login
 * checks the network and TLS choice, reads the service version, may open a key-exchange session,
 * logs in, reads device status and then raises OnLoginResult. Init must run before any call, since
 * it resets the feature probes, TLS settings, service paths and thumbnail URLs; most async
 * wrappers just run the synchronous call on Task.Run.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EventArgs;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Utils;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Crypt;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Services;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using ESResult = DorviVio.Windows.Common.EsShare2.ESResult;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;
using ShareMode = DorviVio.Windows.Common.EsShare2.ShareMode;
using ShareRecipientType = DorviVio.Windows.Common.EsShare2.ShareRecipientType;

namespace DorviVio.Windows.Common.Soap
{
  public partial class ShareSoapHandler : DorviVioSoapHandler, IUserApi, IShareApi, IFileRequestApi, IManageApi, ICheckedOutApi, IOperationsApi, IAuthApi
  {
    /// <summary>
    /// Read from the same AD validator that the SSO branch of DoLoginInternal uses to check the
    /// connection and to save login info after a successful login.
    /// </summary>
    public string SsoFqdnUsername => fADConnectionValidator.FqdnUsername;
    public delegate void OnLoginResultEventHandler(LoginEventArgs e);
    public delegate void TokenChangedEventHandler();

    /// <summary>
    /// Format templates that Init appends to the base URL; GetThumbnailUrl fills {0} with the token
    /// (empty under secure login), {1} with the share id and {2} with the relative path.
    /// </summary>
    private const string URL_HANDLER_SHARED_IN_THUMBNAILS = "GetFile.ashx?Token={0}&ShareId={1}&Path={2}&Preview=true";
    private const string URL_HANDLER_SHARED_OUT_THUMBNAILS = "GetMyFile.ashx?Token={0}&ShareId={1}&Path={2}&Preview=true";

    /// <summary>
    /// Remote method names, also used as keys in fMethodSettings. Init registers a separate client
    /// path for the "Share" prefix, apart from the default client, so names with and without
    /// "Share." target different service files.
    /// </summary>
    private const string METHOD_LOGIN = "Login";
    private const string METHOD_GET_DEVICE_STATUS = "GetDeviceStatus";
    private const string METHOD_GET_VERSION = "GetVersion";
    private const string METHOD_GET_FILELIST = "GetFileList";
    private const string METHOD_GET_MY_FILELIST = "GetMyFileList";
    private const string METHOD_DELETE_SHARED_LINK = "DeleteSharedLink";
    private const string METHOD_DELETE_SHARED_LINK_2 = "DeleteSharedLink2";
    private const string METHOD_SHARE_FILES_EXTEND = "ShareFilesExtend";
    private const string METHOD_SHARE_FILES_EXTEND_2 = "ShareFilesExtend2";
    private const string METHOD_SHARE_FILES_EXTEND_3 = "ShareFilesExtend3";
    private const string METHOD_RESEND_EMAIL = "ResendEmail";
    private const string METHOD_SHARE_INTERNAL = "ShareFilesInternal";
    private const string METHOD_SHARE_INTERNAL_2 = "ShareFilesInternal2";
    private const string METHOD_SHARE_EXTERNAL = "ShareFilesExternal";
    private const string METHOD_SHARE_EXTERNAL_2 = "ShareFilesExternal2";
    private const string METHOD_GET_UPLOAD_REQUESTS = "GetUploadRequests";
    private const string METHOD_CREATE_UPLOAD_REQUEST = "CreateUploadRequest";
    private const string METHOD_DELETE_UPLOAD_REQUEST = "DeleteUploadRequest";
    private const string METHOD_RESEND_REQUEST_EMAIL = "ResendRequestEmail";
    private const string METHOD_GET_DEFAULT_SETTINGS = "GetDefaultSettings";
    private const string METHOD_GET_DEFAULT_SETTINGS_2 = "GetDefaultSettings2";
    private const string METHOD_GET_ACCOUNT_STATUS = "GetAccountStatus";
    private const string METHOD_FIND_USERS = "FindUsers";
    private const string METHOD_FIND_USERS_2 = "FindUsers2";
    private const string METHOD_GET_EXTERNAL_EMAIL_TEMPLATE = "GetExternalEmailTemplate";
    private const string METHOD_SHARE_CREATE_SESSION = "Share.CreateSession";
    private const string METHOD_SHARE_LOGIN = "Share.Login";
    private const string METHOD_SHARE_LOGIN_EX = "Share.LoginEx";
    private const string METHOD_SHARE_SHARE_INTERNAL = "Share.ShareInternal";
    private const string METHOD_SHARE_SHARE_EXTERNAL = "Share.ShareExternal";
    private const string METHOD_SHARE_SHARE_FILES_EXTEND = "Share.ShareExtend";
    private const string METHOD_SHARE_CREATE_UPLOAD_REQUEST = "Share.CreateUploadRequest";
    private const string METHOD_SHARE_UPDATE_UPLOAD_REQUEST = "Share.UpdateUploadRequest";
    private const string METHOD_SHARE_GET_UPLOAD_REQUESTS = "Share.GetUploadRequests";
    private const string METHOD_GET_USERS_FROM_GROUP = "Share.GetUsersFromGroup";
    private const string METHOD_SHARE_GET_USERS_TO_SHARE = "Share.GetUsersToShare";
    private const string METHOD_SHARE_GET_RECIPIENT_LIST = "Share.GetRecipientList";
    private const string METHOD_SHARE_GET_SHARED_LIST = "Share.GetSharedList";
    private const string METHOD_SHARE_GET_SHARED_STORAGES = "Share.GetSharedStorages";
    private const string METHOD_SHARE_GET_OPERATION_STATUS = "Share.GetOperationStatus";
    private const string METHOD_SHARE_CANCEL_OPERATION = "Share.CancelOperation";
    private const string METHOD_SHARE_GET_THUMBNAIL_INFO = "Share.GetThumbnailInfo";
    private const string METHOD_SHARE_GET_DISTINCT_SHARED_STORAGES = "Share.GetDistinctSharedStorages";
    private const string METHOD_SHARE_SHARE_STORAGE = "Share.ShareStorage";
    private const string METHOD_SHARE_UPDATE_SHARED_STORAGES = "Share.UpdateSharedStorages";
    private const string METHOD_SHARE_DELETE_SHARED_STORAGES = "Share.DeleteSharedStorages";
    private const string METHOD_SHARE_VALIDATE_RECIPIENTS = "Share.ValidateRecipients";
    private const string METHOD_SHARE_SHARE_ITEMS = "Share.ShareItems";
    private const string METHOD_SHARE_UPDATE_SHARE_INFO = "Share.UpdateSharedInfo";
    private const string METHOD_SHARE_GET_SHARED_PATH = "Share.GetSharedPath";
    private const string METHOD_SHARE_LOGOUT = "Share.Logout";
    private const string METHOD_SHARE_ZIP_FILES = "Share.ZipSharedFiles";
    private const string METHOD_SHARE_ZIP_FILE_REQUEST_FOLDERS = "Share.ZipFileRequestFolders";
    private const string METHOD_REMOVE_MY_ACCESS = "Share.RemoveMyAccess";
    private const string METHOD_GET_DOCUMENT_TAGS = "Share.GetDocumentTags";
    private const string METHOD_DELETE_FAVOURITE_ITEMS = "Share.DeleteFavoriteItems";
    private const string METHOD_GET_FAVOURITES_ALL = "Share.GetFavoritesAll";
    private const string METHOD_GET_FAVOURITE_ITEMS = "Share.GetFavoriteItems";
    private const string METHOD_CREATE_EXTERNAL_GROUP = "Share.CreateExternalGroup";
    private const string METHOD_DELETE_EXTERNAL_RECIPIENT = "Share.DeleteExternalRecipient";
    private const string METHOD_GET_OPERATION_RESULT = "Share.GetOperationResult";
    private const string METHOD_GET_OAUTH_PROVIDERS = "Share.GetOAuthProviders";
    private const string METHOD_COMPLETE_OAUTH_LOGIN = "Share.CompleteOAuthLogin";
    private const string METHOD_RESEND_SHARED_STORAGES_EMAILS = "Share.ResendSharedStoragesEmails";
    private const string METHOD_GET_CHECKED_OUT_FILES = "Share.GetCheckedOutFiles";
    private const string METHOD_UPDATE_USER_STORAGE_PROPERTIES = "Share.UpdateUserStorageProperties";

    /// <summary>
    /// Matches the scheme and host at the start of SoapUrl, up to the first slash after the host,
    /// without case sensitivity; Site exposes the match.
    /// </summary>
    private static string HTTP_MASK = @"^https?://[^/]+";
    private static string SUCCESS_URL = "/OAuth/Success.ashx";

    /// <summary>
    /// Minimum gap between two TlsProtocolException throws when the configured, non-Auto protocol
    /// fails but the other one works; within the gap CheckNetworkConnection switches protocols
    /// silently.
    /// </summary>
    private static readonly TimeSpan TLS_CONNECTION_ERROR_INTERVAL = TimeSpan.FromDays(1);

    /// <summary>
    /// Process-wide identity values sent with every login; they keep these defaults until the host
    /// program assigns them.
    /// </summary>
    public static string ApplicationName = "Unknown";
    public static string ApplicationVersion = "X.Y.Z";
    public static string DeviceType = "Unknown";

    public string UserName { get; private set; }
    public string UserFullName { get; private set; }

    private static string AppVersionForLogin => ApplicationVersion;

    public string Site => Regex.Match(SoapUrl, HTTP_MASK, RegexOptions.IgnoreCase)?.Value;

    public string OAuthSuccessUrl => WebUtil.UrlCombine(SoapUrl, SUCCESS_URL);

    /// <summary>
    /// Replaced only when a successful login response carries a non-empty OAuth key, so an older
    /// key survives logins that return none.
    /// </summary>
    public string OAuthKey { get; protected set; }
    /// <summary>
    /// Null means not logged in; GetToken logs in when it is null, and ResetToken and the start of
    /// every DoLoginInternal clear it.
    /// </summary>
    public Guid? Token { get; protected set; }
    /// <summary>
    /// One-use session token from CreateSession. Login sends it with the encrypted credentials, and
    /// LoginPostProcess clears it after every attempt, so each login needs a new session.
    /// </summary>
    private Guid? CreateSessionToken { get; set; }

    /// <summary>
    /// Server public key from CreateSession. Login uses it to encrypt the credentials, and
    /// LoginPostProcess drops it unless the login succeeded, which turns IsSecureLogin off.
    /// </summary>
    public string ServerKey { get; protected set; }
    /// <summary>
    /// Decrypting half of the RSA pair made by Login or GetOAuthProviders; each of them makes a new
    /// pair and overwrites it, and CompleteOAuthLogin decrypts with the latest value.
    /// </summary>
    internal string ClientKey { get; private set; }
    public Guid? SecretToken { get; protected set; }

    /// <summary>
    /// Sequence number sent with secure-login requests; ResetToken sets it back to 0.
    /// </summary>
    public int TrackId { get; private set; }
    /// <summary>
    /// Increments before it returns, so the first value after ResetToken is 1, then 2, and so on;
    /// every GetAuthData call uses up one number.
    /// </summary>
    public int NextTrackId
    {
      get
      {
        int res = TrackId + 1;
        TrackId = res;
        return res;
      }
    }

    /// <summary>
    /// True only after a login that returned a SecretToken while a ServerKey from CreateSession was
    /// still held; in that mode request bodies carry a null token and the credentials travel in
    /// GetAuthData instead.
    /// </summary>
    public override bool IsSecureLogin => SecretToken.HasValue && !string.IsNullOrEmpty(ServerKey);

    /// <summary>
    /// Sent as LogoutFromAllDevices in the next login's options and cleared by LoginPostProcess, so
    /// it applies to one attempt only.
    /// </summary>
    public bool IsForceLogoutFromOtherDevices { get; set; }

    /// <summary>
    /// Setting the configured protocol also resets TlsProtocolUse to it, which drops any fallback
    /// CheckNetworkConnection chose earlier.
    /// </summary>
    public TLSProtocolForClientAppsType TlsProtocolConfigured
    {
      get => fTlsProtocolConfigured;
      set
      {
        fTlsProtocolConfigured = value;
        TlsProtocolUse = value;
      }
    }
    /// <summary>
    /// Protocol actually in effect after CheckNetworkConnection; it can differ from
    /// TlsProtocolConfigured when a fallback protocol worked.
    /// </summary>
    public TLSProtocolForClientAppsType TlsProtocolUse { get; private set; }

    /// <summary>
    /// Starts the TLS_CONNECTION_ERROR_INTERVAL window now, so for one day CheckNetworkConnection
    /// falls back to the other protocol without throwing TlsProtocolException.
    /// </summary>
    public void SetTlsProtocolErrorThrownLastTime()
    {
      tlsProtocolErrorThrownLastTime = DateTime.Now;
    }

    /// <summary>
    /// Result of the last login attempt; DoLoginInternal picks its error code from it, and
    /// SetLastLoginStatus can overwrite it.
    /// </summary>
    public ShareLoginStatus LoginStatus { get; private set; }
    public string LoginErrorMessage { get; private set; }

    /// <summary>
    /// Write-once: the constructor fills it from the device id helper, and a second set throws. If
    /// the first value was null or empty, the field still counts as unset and a later set is
    /// accepted.
    /// </summary>
    public string DeviceSerial
    {
      get => fDeviceSerial;
      set
      {
        if (string.IsNullOrEmpty(fDeviceSerial))
        {
          fDeviceSerial = value;
        }
        else
        {
          throw new ArgumentException("DeviceSerial already set!");
        }
      }
    }
    public string DeviceStatus { get; private set; }
    public string DeviceName { get; private set; }
    public string DeviceSystem { get; private set; }
    /// <summary>
    /// Replaced by UpdateDeviceStatusInfo, ResetToken and ResetLoginStatus rather than changed in
    /// place, so a reference taken earlier keeps its old values.
    /// </summary>
    public DeviceStatusInfo DeviceStatusInfo { get; set; }

    public Version WsVersion { get; private set; }

    /// <summary>
    /// Feature flags copied from the last successful login response; a failed login leaves the
    /// previous values in place, and they are reported in OnLoginResult either way.
    /// </summary>
    protected bool IsSupportUniversalSearch { get; private set; }
    protected bool IsSupportFavourites { get; private set; }
    public bool IsSupportWebEdit { get; private set; }
    protected bool IsSupportTrackChanges { get; private set; }
    protected bool IsSupportWorkflows { get; private set; }
    /// <summary>
    /// Nullable because a login may not report it; CreateUploadRequest sends the storage id only
    /// when it is true.
    /// </summary>
    protected bool? IsSupportFRonCommonDrives { get; private set; }
    protected bool IsSupportMergeFolders { get; private set; }
    protected bool IsSupportCopyFromShared { get; private set; }
    protected bool IsSupportEditShareNumberOfDownloads { get; private set; }
    public bool IsSupportBackups { get; private set; }
    protected bool IsSupportCheckedOutQuickAccess { get; private set; }
    protected bool IsSupportFolderSize { get; private set; }

    /// <summary>
    /// Raised at the end of every DoLoginInternal, success or failure, before any login error is
    /// thrown.
    /// </summary>
    public event OnLoginResultEventHandler OnLoginResult;

    /// <summary>
    /// Full format strings built by Init from the base URL and the two thumbnail templates.
    /// </summary>
    public string ThumbnailsHandlerUrlShareId { get; private set; }
    public string ThumbnailsHandlerUrlShareOut { get; private set; }

    /// <summary>
    /// Set once a server shows it lacks a method, so later calls skip it: Share.Login, FindUsers2,
    /// Share.GetOperationResult and OAuth providers. Init clears all of them except
    /// fNoOAuthSupported.
    /// </summary>
    private bool fNoShareLogin;
    private bool fNoFindUsers2;
    private bool fNoOperationResult;
    private bool fNoOAuthSupported;
    /// <summary>
    /// Public half of the RSA pair made in GetOAuthProviders, sent again by CompleteOAuthLogin so
    /// the server can match the two requests.
    /// </summary>
    private string fClientPublicKey;

    private TLSProtocolForClientAppsType fTlsProtocolConfigured;

    private string fDeviceSerial;

    /// <summary>
    /// Checks the AD connection before SSO logins and saves the login info after a successful one.
    /// </summary>
    private ADConnectionValidator fADConnectionValidator = new ADConnectionValidator();

    /// <summary>
    /// DateTime.MinValue means no TLS error has been thrown yet, so the first fallback after a
    /// failure of the configured protocol throws.
    /// </summary>
    private DateTime tlsProtocolErrorThrownLastTime = DateTime.MinValue;

    /// <summary>
    /// GetToken may log in first. Under secure login the token slot is left empty, so for share 5
    /// and path "a/b.jpg" the shared-in URL ends
    /// "GetFile.ashx?Token=&amp;ShareId=5&amp;Path=a/b.jpg&amp;Preview=true".
    /// </summary>
    public string GetThumbnailUrl(bool isSharedIn, int shareId, string relPath)
    {
      string token = GetToken().ToString();
      return string.Format(isSharedIn ? ThumbnailsHandlerUrlShareId : ThumbnailsHandlerUrlShareOut, IsSecureLogin ? "" : token, shareId, relPath);
    }

    /// <summary>
    /// Returns null unless a token exists and the session is a secure login, so plain sessions send
    /// no auth data and rely on the token in each request body.
    /// </summary>
    public override SoapClientAuthData GetAuthData(object extraValue)
    {
      if (!Token.HasValue || !IsSecureLogin)
      {
        return null;
      }

      SoapClientAuthData authData = new SoapClientAuthData();

      authData.Token = Token?.ToString();
      authData.SecretToken = SecretToken?.ToString();
      authData.ServerKey = ServerKey;

      // Each call advances the counter, so two requests built from this method never carry the
      // same TrackId.
      authData.TrackId = NextTrackId;

      return authData;
    }

    /// <summary>
    /// Checks only whether a token is held and never triggers a login, unlike GetToken.
    /// </summary>
    protected bool HasToken => Token.HasValue;

    /// <summary>
    /// Probes the login lock without waiting. If another thread holds it, TryEnter fails and the
    /// result is true; the lock is released at once when taken. Monitor locks are re-entrant, so a
    /// thread that is itself inside the login gets false.
    /// </summary>
    protected bool IsLoginInProgress
    {
      get
      {
        bool lockTaken = false;
        object loginLock = GetLoginLockObject(null);
        Monitor.TryEnter(loginLock, ref lockTaken);
        bool res = !lockTaken;
        if (lockTaken)
        {
          Monitor.Exit(loginLock);
        }
        Logger.Debug("result: {0}", res);
        return res;
      }
    }

    /// <summary>
    /// Logs in only when no token is held; when the login leaves no token, the message falls back
    /// from the status-based text to LoginErrorMessage and then to a fixed text before it is thrown
    /// as a login error.
    /// </summary>
    public string GetToken()
    {
      if (!Token.HasValue)
      {
        DoLogin();
      }

      if (!Token.HasValue)
      {
        string errorMessage = ShareLoginResultHandler.GetErrorMessageForResult(LoginStatus, null);
        if (string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = LoginErrorMessage;
        }
        if (string.IsNullOrEmpty(errorMessage))
        {
          errorMessage = "Error logging in to MELNOLIX Share!";
        }
        // The error code -1006 is passed through to the base throw helper under the login method
        // name.
        ThrowDorviVioError(METHOD_LOGIN, new SoapResult() { ErrorCode = -1006, ErrorMessage = errorMessage });
      }

      // Returns the Guid in its default "D" string form; the code after the throw runs only when a
      // token exists.
      return Token.ToString();
    }

    protected override string GetToken(object extraValue)
    {
      return GetToken();
    }

    /// <summary>
    /// Clears every piece of session state but keeps LoginStatus, which is copied into the new
    /// DeviceStatusInfo with an Unknown device status. TokenChanged is then raised so listeners can
    /// drop cached data.
    /// </summary>
    public void ResetToken()
    {
      this.LogI("Token Clear - SHARE.");
      Token = null;
      CreateSessionToken = null;
      ServerKey = null;
      SecretToken = null;
      TrackId = 0;
      DeviceStatus = null;
      DeviceStatusInfo = new DeviceStatusInfo() { LoginStatus = LoginStatus, DeviceStatus = Soap.DeviceStatus.Unknown };
      RaiseTokenChanged();
    }

    /// <summary>
    /// The combined login-and-device value goes to DeviceStatusInfo, and its LoginStatus is read
    /// back into LoginStatus. The password-blocking flag is set for five credential statuses;
    /// UserLocked is not one of them.
    /// </summary>
    public void SetLastLoginStatus(int loginAndDeviceStatus)
    {
      DeviceStatusInfo.LoginAndDeviceStatus = loginAndDeviceStatus;
      Logger.LogI(" +++++ LoginStatus - {0}, DeviceStatus - {1}", DeviceStatusInfo.LoginStatus, DeviceStatusInfo.DeviceStatus);
      LoginStatus = DeviceStatusInfo.LoginStatus;
      fIsLoginBlocked = LoginStatus == ShareLoginStatus.InvalidPassword ||
                        LoginStatus == ShareLoginStatus.InvalidUsernameOrPassword ||
                        LoginStatus == ShareLoginStatus.UserAccountDisabled ||
                        LoginStatus == ShareLoginStatus.UserAccountPasswordExpired ||
                        LoginStatus == ShareLoginStatus.UserMustChangePassword;
    }

    /// <summary>
    /// Casts the client the base handler returns for the login method name to the legacy web
    /// service type.
    /// </summary>
    public EsShare.DorviVioWS SoapClient => (EsShare.DorviVioWS)GetSoapClient(METHOD_LOGIN, null, null);

    public event TokenChangedEventHandler TokenChanged;

    private void RaiseTokenChanged()
    {
      TokenChanged?.Invoke();
    }

    /// <summary>
    /// Set by the first handler constructed; later instances leave it unchanged.
    /// </summary>
    public static ShareSoapHandler Instance { get; private set; }

    /// <summary>
    /// Order matters: token fields are cleared before DeviceSerial is set, and DeviceSerial can be
    /// set only this once through its write-once setter. Every SoapMethodInfo registered here has
    /// IsAuth true, so CheckDorviVioResultSuccess skips the ESResult check for these login-related
    /// calls.
    /// </summary>
    public ShareSoapHandler(NetworkStatusService networkStatusService, DeviceIdHelper deviceIdHelper) : base(networkStatusService)
    {
      Token = null;
      CreateSessionToken = default(Guid?);
      ServerKey = null;
      SecretToken = null;
      TrackId = 0;

      LoginStatus = ShareLoginStatus.Unknown;
      DeviceStatus = null;
      DeviceStatusInfo = new DeviceStatusInfo();

      DeviceSerial = deviceIdHelper.GetDeviceSerial();
      DeviceName = Environment.MachineName;
      DeviceSystem = Logger.SystemInfo;
      WsVersion = new Version(0, 0, 0, 0);

      fMethodSettings.Add(METHOD_LOGIN, new SoapMethodInfo() { IsAuth = true });
      fMethodSettings.Add(METHOD_SHARE_LOGIN, new SoapMethodInfo() { IsAuth = true });
      fMethodSettings.Add(METHOD_SHARE_LOGIN_EX, new SoapMethodInfo() { IsAuth = true });
      fMethodSettings.Add(METHOD_GET_DEVICE_STATUS, new SoapMethodInfo() { IsAuth = true });
      fMethodSettings.Add(METHOD_GET_VERSION, new SoapMethodInfo() { IsAuth = true });
      fMethodSettings.Add(METHOD_SHARE_LOGOUT, new SoapMethodInfo() { IsAuth = true });

      if (Instance == null)
      {
        Instance = this;
      }
    }

    /// <summary>
    /// Adds one rule to the base check: a device status reply that is a string starting with "-1;"
    /// also counts as an invalid token. For example "-1;x" does, while "1;A" does not.
    /// </summary>
    protected override bool CheckSoapResultForInvalidToken(string actionName, object resultValue)
    {
      bool isInvalidToken = base.CheckSoapResultForInvalidToken(actionName, resultValue);
      if (!isInvalidToken && actionName.Equals(METHOD_GET_DEVICE_STATUS))
      {
        isInvalidToken = typeof(string) == resultValue?.GetType() && resultValue.ToString().StartsWith("-1;");
      }
      return isInvalidToken;
    }

    /// <summary>
    /// For methods that are unregistered or not marked IsAuth, a non-zero ESResult code becomes the
    /// error string "code;message;details". For example code 5, message "m" and details "d" give
    /// "5;m;d". The storage name-validation call is exempt and, like all other cases, falls through
    /// to the base check.
    /// </summary>
    protected override string CheckDorviVioResultSuccess(string actionName, object extraValue, object resultValue)
    {
      if (!fMethodSettings.ContainsKey(actionName) || !fMethodSettings[actionName].IsAuth)
      {
        ESResult esResult = resultValue as ESResult;
        if (esResult != null && esResult.ResultCode != 0 && actionName != StorageSoapHandler.METHOD_VALIDATE_NAME_2)
        {
          return string.Join(";", new string[] { esResult.ResultCode.ToString(), esResult.ErrorMessage, esResult.ErrorDetails });
        }
      }

      return base.CheckDorviVioResultSuccess(actionName, extraValue, resultValue);
    }

    /// <summary>
    /// The base Init runs first so that SoapUrl and the base state are fresh before this class
    /// resets its probe flags, version, TLS settings and login status.
    /// </summary>
    public override void Init(string soapUrlBase)
    {
      base.Init(soapUrlBase);

      fNoShareLogin = false;
      fNoFindUsers2 = false;
      fNoOperationResult = false;
      WsVersion = new Version(0, 0, 0, 0);
      // The property setter already sets TlsProtocolUse; the next line sets it again to the same
      // value.
      TlsProtocolConfigured = TLSProtocolForClientAppsType.Auto;
      TlsProtocolUse = TlsProtocolConfigured;

      ResetLoginStatus();

      // Rebuilds the client map: names with the "Share" prefix go to one service path, all others
      // to the default client.
      fSoapClientsByPrefix.Clear();
      fSoapClientsByPrefix.Add("Share", new SoapClientInfo() { Path = "share.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsShare2.Share) });
      fSoapClient = new SoapClientInfo() { Path = "dorviviows.asmx", SoapClientType = typeof(DorviVio.Windows.Common.EsShare.DorviVioWS) };

      // Adds a slash when needed, so a base ending in "/ws" and one ending in "/ws/" both give
      // "/ws/GetFile.ashx?...".
      this.ThumbnailsHandlerUrlShareId = soapUrlBase;
      if (!this.ThumbnailsHandlerUrlShareId.EndsWith("/"))
      {
        this.ThumbnailsHandlerUrlShareId += "/";
      }
      this.ThumbnailsHandlerUrlShareId += URL_HANDLER_SHARED_IN_THUMBNAILS;

      this.ThumbnailsHandlerUrlShareOut = soapUrlBase;
      if (!this.ThumbnailsHandlerUrlShareOut.EndsWith("/"))
      {
        this.ThumbnailsHandlerUrlShareOut += "/";
      }
      this.ThumbnailsHandlerUrlShareOut += URL_HANDLER_SHARED_OUT_THUMBNAILS;
    }

    /// <summary>
    /// Used before new credentials or a new endpoint so that a status from an earlier attempt is
    /// not reported for them; the block flags are left untouched.
    /// </summary>
    private void ResetLoginStatus()
    {
      LoginStatus = ShareLoginStatus.Unknown;
      LoginErrorMessage = "";
      DeviceStatusInfo = new DeviceStatusInfo();
    }

    /// <summary>
    /// Clears the old status before the base handler stores the credentials.
    /// </summary>
    public override void SetCredentials(NetworkCredential credentials)
    {
      ResetLoginStatus();

      base.SetCredentials(credentials);
    }

    public bool GetLoginStatusWrap(object extraValue)
    {
      return GetLoginStatus(extraValue);
    }

    /// <summary>
    /// Logged in means both a Success status and an Active device; for example a Pending device
    /// with a valid login gives false.
    /// </summary>
    protected override bool GetLoginStatus(object extraValue)
    {
      return LoginStatus == ShareLoginStatus.Success && DeviceStatusInfo?.DeviceStatus == Soap.DeviceStatus.Active;
    }

    /// <summary>
    /// Only the first ESOptions parameter, if any, gets NewErrorCodes set before the base call;
    /// calls without one are passed through unchanged.
    /// </summary>
    protected override SoapResult CallSoapService(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
    {
      ESOptions options = paramValues?.
                            FirstOrDefault((p) => p is ESOptions)
                            as ESOptions;

      if (options != null)
      {
        options.NewErrorCodes = true;
      }

      return base.CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler, subcallNo);
    }

    public bool DoLoginInternalWrap(NetworkCredential credentials, object extraValue)
    {
      return DoLoginInternal(credentials, extraValue);
    }

    /// <summary>
    /// Runs the whole login: it checks the block flags, the AD connection for SSO, the network and
    /// TLS choice, the version, CreateSession and Login. It then maps LoginStatus to an error
    /// string, reads the device status on success, updates DeviceStatusInfo, raises OnLoginResult
    /// and only after that throws any recorded error. It returns true only for an Active device.
    /// </summary>
    protected override bool DoLoginInternal(NetworkCredential credentials, object extraValue)
    {
      SoapResult resultError = new SoapResult();

      this.LogI($"username - {credentials?.UserName ?? "<NULL>"}, deviceSerial - {DeviceSerial}, deviceType - {DeviceType}, appVersion - {AppVersionForLogin}");

      // Kept so that a blocked attempt can report the credential error that caused the block
      // instead of a general LoginBlocked.
      var lastLoginStatus = LoginStatus;
      // Clearing first means any failure below leaves no token behind, so GetToken reports the
      // failure instead of using an old session.
      ResetToken();

      // SSO and password logins have separate block flags. A blocked attempt makes no network call
      // and records code -1000, with "SSO " passed to the message builder when SSO is on.
      if ((IsUseSSO && fIsAdLoginBlocked) || (!IsUseSSO && fIsLoginBlocked))
      {
        if (lastLoginStatus == ShareLoginStatus.InvalidPassword ||
            lastLoginStatus == ShareLoginStatus.InvalidUsernameOrPassword ||
            lastLoginStatus == ShareLoginStatus.UserAccountDisabled ||
            lastLoginStatus == ShareLoginStatus.UserAccountPasswordExpired ||
            lastLoginStatus == ShareLoginStatus.UserLocked ||
            lastLoginStatus == ShareLoginStatus.UserMustChangePassword ||
            lastLoginStatus == ShareLoginStatus.UserLocked)
        {
          LoginStatus = lastLoginStatus;
        }
        else
        {
          LoginStatus = ShareLoginStatus.LoginBlocked;
        }
        ProcessDorviVioError($"-1000;{ShareLoginResultHandler.GetErrorMessageForResult(LoginStatus, IsUseSSO ? "SSO " : "")}", resultError);
      }
      else
      {
        // The AD check runs only for SSO. Any status other than Success stops the network login
        // and is reported as NoKerberosTicket or, for every other failure, NoLogonServer.
        bool isAdErrorConnecting = false;
        if (IsUseSSO)
        {
          this.LogI($"***** Validating AD connection...");
          AdConnectionStatus adStatus = fADConnectionValidator.IsConnectionAlive();
          isAdErrorConnecting = adStatus != AdConnectionStatus.Success;
          this.LogI($"***** AdStatus - {adStatus}, AdError - {isAdErrorConnecting}");
          if (isAdErrorConnecting)
          {
            LoginStatus = adStatus == AdConnectionStatus.NoKerberosTicket ? ShareLoginStatus.NoKerberosTicket : ShareLoginStatus.NoLogonServer;
          }
        }

        if (!isAdErrorConnecting)
        {
          try
          {
            // Picks a working TLS protocol and throws when the network is unavailable, before any
            // SOAP call is made.
            CheckNetworkConnection();

            if (WsVersion.Equals(new Version(0, 0, 0, 0)))
            {
              GetVersion();
            }

            if (WsVersion.CompareTo(new Version(7, 3, 1, 15)) >= 0)
            {
              try
              {
                CreateSession();
              }
              catch (SoapHandlerException ex)
              {
                if (ex.ErrorCode != EXCEPTION_CODE_NO_METHOD_ERROR)
                {
                  throw;
                }
              }
            }

            // Login sets LoginStatus; it is checked just below, after the catch.
            Login(credentials);
          }
          catch (Exception ex)
          {
            // Every exception from the steps above, including SOAP errors from Login, becomes
            // TlsProtocolError or NetworkError with its message kept. Nothing is thrown here; the
            // error is recorded in the status chain below.
            LoginStatus = ex is TlsProtocolException ? ShareLoginStatus.TlsProtocolError : ShareLoginStatus.NetworkError;
            LoginErrorMessage = ExceptionUtil.GetExceptionMessage(ex);
          }
        }

        Logger.LogI($"LoginStatus - {LoginStatus}");
        // On success the matching block flag is cleared, SSO saves its login info, and the device
        // status is read; any device status other than "A" records code -1002 with the status
        // title, such as "Pending".
        if (LoginStatus == ShareLoginStatus.Success)
        {
          if (IsUseSSO)
          {
            fIsAdLoginBlocked = false;
            fADConnectionValidator.SaveCurrentLoginInfo();
          }
          else
          {
            fIsLoginBlocked = false;
          }

          GetDeviceStatusInternal();
          if (DeviceStatus != "A")
          {
            string deviceStatues = GetDeviceStatusTitle();
            ProcessDorviVioError($"-1002;{ShareLoginResultHandler.GetErrorMessageForResult(ShareLoginStatus.UserAccountDisabled, deviceStatues)}", resultError);
          }
        }
        else if (LoginStatus == ShareLoginStatus.InvalidLicense)
        {
          // Forcing "U" makes UpdateDeviceStatusInfo report Unlicensed, since an invalid license
          // gives no device query.
          DeviceStatus = "U";
          ProcessDorviVioError($"-1001;{ShareLoginResultHandler.GetErrorMessageForResult(LoginStatus)}", resultError);
        }
        else if (LoginStatus == ShareLoginStatus.InvalidUsernameOrPassword ||
                 LoginStatus == ShareLoginStatus.InvalidPassword ||
                 LoginStatus == ShareLoginStatus.InvalidUsername ||
                 LoginStatus == ShareLoginStatus.UserAccountDisabled ||
                 LoginStatus == ShareLoginStatus.UserAccountPasswordExpired ||
                 LoginStatus == ShareLoginStatus.UserMustChangePassword ||
                 LoginStatus == ShareLoginStatus.UserLocked)
        {
          // InvalidUsername is reported with code -1000 but does not set a block flag; the other
          // six statuses block further attempts of the same login kind.
          if (LoginStatus == ShareLoginStatus.InvalidUsernameOrPassword ||
              LoginStatus == ShareLoginStatus.InvalidPassword ||
              LoginStatus == ShareLoginStatus.UserAccountDisabled ||
              LoginStatus == ShareLoginStatus.UserAccountPasswordExpired ||
              LoginStatus == ShareLoginStatus.UserMustChangePassword ||
              LoginStatus == ShareLoginStatus.UserLocked)
          {
            if (IsUseSSO)
            {
              fIsAdLoginBlocked = true;
            }
            else
            {
              fIsLoginBlocked = true;
            }
          }
          ProcessDorviVioError($"-1000;{ShareLoginResultHandler.GetErrorMessageForResult(LoginStatus)}", resultError);
        }
        else if ((LoginStatus == ShareLoginStatus.UserLoggedInFromAnotherDevice ||
                  LoginStatus == ShareLoginStatus.SharedDriveRevoked) &&
                 !string.IsNullOrEmpty(LoginErrorMessage))
        {
          // The server's own text is passed on only when it is non-empty; with an empty
          // LoginErrorMessage these two statuses match no later branch and end in the -1008 case.
          ProcessDorviVioError($"{(int)LoginStatus};{LoginErrorMessage}", resultError);
        }
        else if (LoginStatus == ShareLoginStatus.NetworkError)
        {
          // Network and TLS failures use the base handler's exception codes, so callers can tell
          // them apart from credential errors.
          ProcessDorviVioError($"{EXCEPTION_CODE_NETWORK_ERROR};{LoginErrorMessage}", resultError);
        }
        else if (LoginStatus == ShareLoginStatus.TlsProtocolError)
        {
          ProcessDorviVioError($"{EXCEPTION_CODE_TLS_VERSION_ERROR};{LoginErrorMessage}", resultError);
        }
        else if (LoginStatus == ShareLoginStatus.InvalidWsUrl)
        {
          ProcessDorviVioError($"{EXCEPTION_CODE_ENDPOINT_NOT_FOUND};{ShareLoginResultHandler.GetErrorMessageForResult(LoginStatus)}", resultError);
        }
        else
        {
          // Any status not handled above, such as Unknown, ends up here with its name in the
          // message.
          ProcessDorviVioError($"-1008;Other error - {LoginStatus}!", resultError);
        }
      }

      // Runs for every outcome so that DeviceStatusInfo matches LoginStatus before listeners get
      // the event.
      UpdateDeviceStatusInfo();

      // After a failed login these flags still hold the values of the last successful login, or
      // their defaults if there was none.
      var loginFeatures = new LoginFeaturesModel(IsSupportUniversalSearch,
                           IsSupportFavourites,
                           IsSupportTrackChanges,
                           IsSupportWorkflows,
                           IsSupportFRonCommonDrives,
                           IsSupportMergeFolders,
                           IsSupportCopyFromShared,
                           IsSupportEditShareNumberOfDownloads,
                           IsSupportBackups,
                           IsSupportCheckedOutQuickAccess,
                           IsSupportFolderSize,
                           IsSupportWebEdit);

      // Listeners are notified before the error is thrown, so they see failed attempts as well.
      OnLoginResult?.Invoke(new LoginEventArgs(this, loginFeatures));

      // Errors recorded through the base error processor above are thrown here under the login
      // method name.
      if (resultError.ErrorCode != 0)
      {
        ThrowDorviVioError(METHOD_LOGIN, resultError);
      }
      // A successful login with a non-Active device never gets here, because that case records
      // -1002 and throws above.
      return DeviceStatusInfo.DeviceStatus == Soap.DeviceStatus.Active;
    }

    /// <summary>
    /// Sends the device serial and stores the returned server key and one-use token; Login encrypts
    /// the credentials only when both are present.
    /// </summary>
    private void CreateSession()
    {
      var sessionResult = CallSoapServiceForSpecificResult<CreateSessionSoapResult>(METHOD_SHARE_CREATE_SESSION,
                                                           new object[] { new CreateSessionOptions { DeviceID = DeviceSerial } },
                                                           null,
                                                           null,
                                                           new CreateSessionResultHandler());

      ServerKey = sessionResult.ServerKey;
      CreateSessionToken = sessionResult.Token;
    }

    /// <summary>
    /// Picks SSO, Share.Login or the legacy login, encrypts the credentials when a session is open,
    /// and lets LoginPostProcess turn the reply into token, status and feature flags.
    /// </summary>
    private void Login(NetworkCredential credentials)
    {
      UserFullName = "";

      // The same relog value goes to the result handler and, as the last argument, to the legacy
      // login call.
      bool relog = true;
      ShareLoginResultHandler shareLoginResultHandler = new ShareLoginResultHandler(relog, this);

      SoapResult rc = null;

      // Falls back to the last stored credentials, so one of the two must be non-null.
      credentials = credentials ?? fLastCredentials;

      string userName = credentials.UserName;
      string password = credentials.Password;
      string cred = null;
      string clientPk = null;

      // Encryption needs both a server key and a session token. A new RSA pair is made per login:
      // the decrypting half goes to the result handler, the public half is sent as the login key.
      if (!string.IsNullOrEmpty(ServerKey))
      {
        if (CreateSessionToken.HasValue)
        {
          var keyPair = RSAHelper.CreateKeyPair();
          ClientKey = keyPair.Item1;
          shareLoginResultHandler.ClientKey = ClientKey;
          clientPk = keyPair.Item2;

          // The credentials are serialized to XML, RSA-encrypted with the server key and
          // Base64-encoded; the plain name and password are then set to null so Share.Login does
          // not also send them.
          cred = Convert.ToBase64String(RSAHelper.Encrypt(ServerKey, XmlUtil.SerializeToXml(new Credentials () { Username = userName, Password = password }, false)));
          userName = null;
          password = null;
        }
      }

      // SSO logs in through the AD handler with device data, the session token and the client
      // public key; no name or password is passed.
      if (IsUseSSO && AdSoapHandler != null)
      {
        rc = AdSoapHandler.LoginWS(DeviceSerial, DeviceType, AppVersionForLogin, DeviceName, DeviceSystem, CreateSessionToken, clientPk, shareLoginResultHandler.HandleResult);
      }
      else
      {
        // Skipped once the server is known to lack Share.Login, so later logins go straight to the
        // legacy call.
        if (!fNoShareLogin)
        {
          var loginOptions = new LoginOptions();
          // A null CreateSessionToken turns into an empty string here, because Nullable ToString
          // returns "" when no value is held.
          SetLoginOptions(loginOptions, clientPk, CreateSessionToken.ToString(), cred);
          rc = CallSoapService(METHOD_SHARE_LOGIN,
                               new object[] { userName, password, loginOptions },
                               null, null,
                               shareLoginResultHandler.HandleResult);
        }

        // Falls back to the legacy login when Share.Login is known to be missing, the service or
        // method is absent, or a network error message starts with "InvalidOperationException:".
        // The flag is set so later attempts skip Share.Login. The legacy call always sends the
        // original plain name and password.
        if (fNoShareLogin ||
             rc.ErrorCode == EXCEPTION_CODE_NO_SERVICE_ERROR ||
             rc.ErrorCode == EXCEPTION_CODE_NO_METHOD_ERROR ||
             (rc.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && (rc.ErrorMessage?.StartsWith("InvalidOperationException:") ?? false)))
        {
          fNoShareLogin = true;
          rc = CallSoapService(METHOD_LOGIN,
                               new object[] { credentials.UserName, credentials.Password, DeviceSerial, DeviceType, AppVersionForLogin, relog },
                               null, null,
                               shareLoginResultHandler.HandleResult);
        }
      }

      // Runs for all three paths, so the session token and the force-logout flag are always
      // cleared after an attempt.
      LoginPostProcess(rc);

      if (LoginStatus == ShareLoginStatus.Success)
      {
        // Calls the base method directly, because the override would run ResetLoginStatus and wipe
        // the Success status that DoLoginInternal checks next.
        base.SetCredentials(credentials);
      }
    }

    /// <summary>
    /// Fills the device identity and the client feature flags shared by Share.Login and
    /// CompleteOAuthLogin; Credentials is set only when encrypted credentials exist.
    /// </summary>
    private void SetLoginOptions(LoginOptions opt, string key, string token, string creds = null)
    {
      opt.DeviceID = DeviceSerial;
      opt.DeviceType = DeviceType;
      opt.AppVersion = AppVersionForLogin;
      opt.DeviceName = DeviceName;
      opt.DeviceSystem = DeviceSystem;
      opt.HTTPResponseType = HTTPResponseType.XML;
      opt.SupportViewerPermissions = true;
      opt.SupportExternalGroups = true;
      opt.SupportDownloadPermissions = true;
      opt.SupportDeleteSharedLinksPrompt = true;
      opt.SupportExternalManageFolder = true;
      opt.SupportSFTPStorage = true;
      opt.SupportPermissionApproval = true;
      if (!string.IsNullOrEmpty(creds))
      {
        opt.Credentials = creds;
      }
      opt.SupportBackgroundMove = true;
      opt.LogoutFromAllDevices = IsForceLogoutFromOtherDevices;
      opt.IsOAuthKey = IsOAuth;
      opt.Key = key;
      opt.Token = token;

      // Only the OAuth completion options also ask for a secure, remembered login.
      var optOAuth = opt as CompleteOAuthLoginOptions;
      if (optOAuth != null)
      {
        optOAuth.SecureLogin = true;
        optOAuth.RememberMe = true;
      }
    }

    /// <summary>
    /// Turns a login reply into handler state. It clears the one-use session data, drops ServerKey
    /// unless the reply is a successful typed login result, and on success copies token, status,
    /// user data and feature flags; failures only change LoginStatus and LoginErrorMessage.
    /// </summary>
    private void LoginPostProcess(SoapResult rc)
    {
      // Cleared before anything else so that neither value carries over to the next attempt,
      // whatever the result.
      CreateSessionToken = null;
      IsForceLogoutFromOtherDevices = false;
      ShareLoginSoapResult shareLoginEx = rc as ShareLoginSoapResult;
      this.LogI($"rc - {(rc != null ? rc.ErrorCode.ToString() : "<NULL>")}, rc.Result - {(shareLoginEx != null ? shareLoginEx.Result : rc.Result)}, rc.Token - {(shareLoginEx == null ? "<null>" : "***")}, rc.ErrorCode - {rc.ErrorCode}, rc.ErrorMessage - {rc.ErrorMessage}");
      // Without a successful typed result, secure login is turned off, because IsSecureLogin needs
      // ServerKey.
      if (rc == null || shareLoginEx == null || rc.ErrorCode != 0)
      {
        ServerKey = null;
      }
      if (rc != null)
      {
        LoginErrorMessage = rc.ErrorMessage;
        // UserName and OAuthKey are replaced only by non-empty values, while UserFullName and
        // SecretToken are overwritten even when empty or null.
        if (shareLoginEx?.IsSuccess == true)
        {
          Token = shareLoginEx.Token;
          LoginStatus = shareLoginEx.Result;
          UserFullName = shareLoginEx.UserFullName;
          SecretToken = shareLoginEx.SecretToken;

          IsSupportUniversalSearch = shareLoginEx.IsSupportUniversalSearch;
          IsSupportFavourites = shareLoginEx.IsSupporFavourites;
          IsSupportWebEdit = shareLoginEx.IsSupportWebEdit;
          IsSupportTrackChanges = shareLoginEx.IsSupportTrackChanges;
          IsSupportWorkflows = shareLoginEx.IsSupportWorkflows;
          IsSupportFRonCommonDrives = shareLoginEx.IsSupportFRonCommonDrives;
          IsSupportMergeFolders = shareLoginEx.IsSupportMergeFolders;
          IsSupportCopyFromShared = shareLoginEx.IsSupportCopyFromShared;
          IsSupportEditShareNumberOfDownloads = shareLoginEx.IsSupportEditShareNumberOfDownloads;
          IsSupportBackups = shareLoginEx.IsSupportBackups;
          IsSupportCheckedOutQuickAccess = shareLoginEx.IsSupportCheckedOutQuickAccess;
          IsSupportFolderSize = shareLoginEx.IsSupportFolderSize;
          if (!string.IsNullOrEmpty(shareLoginEx.UserPrincipalName))
          {
            UserName = shareLoginEx.UserPrincipalName;
          }

          if (!string.IsNullOrEmpty(shareLoginEx.OAuthKey))
          {
            OAuthKey = shareLoginEx.OAuthKey;
          }
        }
        else
        {
          // Failure mapping: a missing endpoint gives InvalidWsUrl; another non-zero code uses the
          // typed result's status or, without one, NetworkError; a zero code without success
          // leaves LoginStatus as it was.
          if (rc.ErrorCode == EXCEPTION_CODE_ENDPOINT_NOT_FOUND)
          {
            LoginStatus = ShareLoginStatus.InvalidWsUrl;
          }
          else if (rc.ErrorCode != 0)
          {
            if (shareLoginEx != null)
            {
              LoginStatus = shareLoginEx.Result;
            }
            else
            {
              LoginStatus = ShareLoginStatus.NetworkError;
            }
          }
        }
      }
    }

    /// <summary>
    /// Clears DeviceStatus first, so a reply it cannot parse leaves the status null and later reads
    /// as Unknown.
    /// </summary>
    private void GetDeviceStatusInternal()
    {
      DeviceStatus = null;

      // GetToken logs in when no token is held; DoLoginInternal calls this only after a successful
      // login, so a token already exists then.
      string token = GetToken();
      if (string.IsNullOrEmpty(token))
      {
        ProcessDorviVioError("-1003;Not logged in, token is null", null);
        return;
      }

      CallSoapService(
        METHOD_GET_DEVICE_STATUS,
        new object[] { IsSecureLogin ? null : token },
        null,
        null,
        result =>
        {
          // A bare "U" is rewritten as "1;U". After that, a reply starting "1;" gives its third
          // character: "1;A" becomes "A", while "1;" or "0;A" leave DeviceStatus null.
          string resultStr = (string)result;
          if (resultStr.Equals("U"))
          {
            resultStr = $"1;{resultStr}";
          }

          if (resultStr.StartsWith("1;"))
          {
            if (resultStr.Length > 2)
            {
              DeviceStatus = resultStr.Substring(2, 1);
            }
          }

          return null;
        }
      );
    }

    /// <summary>
    /// Never throws: failures are logged and a fresh Unknown object with empty value and title is
    /// returned. On success the returned object is the handler's own DeviceStatusInfo.
    /// </summary>
    public DeviceStatusInfo GetDeviceStatus()
    {
      DeviceStatusInfo deviceStatusInfo = new DeviceStatusInfo { DeviceStatus = Soap.DeviceStatus.Unknown, Value = "", Title = "" };

      try
      {
        GetDeviceStatusInternal();
        UpdateDeviceStatusInfo();
        deviceStatusInfo = DeviceStatusInfo;
      }
      catch (Exception ex)
      {
        Logger.LogE("", ex);
      }
      return deviceStatusInfo;
    }

    /// <summary>
    /// Builds a new object each time. Device fields are filled only for Success or InvalidLicense,
    /// so other statuses report only the login status. An unknown letter keeps the object's default
    /// device status but still sets Value and the "Unknown" title.
    /// </summary>
    private void UpdateDeviceStatusInfo()
    {
      DeviceStatusInfo deviceStatusInfo = new DeviceStatusInfo();
      deviceStatusInfo.LoginStatus = LoginStatus;
      if (LoginStatus == ShareLoginStatus.Success || LoginStatus == ShareLoginStatus.InvalidLicense)
      {
        switch (DeviceStatus)
        {
          case "A":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Active;
            break;
          case "D":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Deactivated;
            break;
          case "L":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Locked;
            break;
          case "P":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Pending;
            break;
          case "R":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Rejected;
            break;
          case "U":
            deviceStatusInfo.DeviceStatus = Soap.DeviceStatus.Unlicensed;
            break;
          default:
            break;
        }

        deviceStatusInfo.Value = DeviceStatus;
        deviceStatusInfo.Title = GetDeviceStatusTitle();
      }
      this.DeviceStatusInfo = deviceStatusInfo;
    }

    /// <summary>
    /// GetToken runs before the first await, so a needed login happens on the caller's thread.
    /// </summary>
    public async Task<GetAccountStatusSoapResult> GetAccountStatus()
    {
      string token = GetToken();

      var res = await CallSoapServiceForSpecificResultAsync(
        METHOD_GET_ACCOUNT_STATUS,
        new object[] { IsSecureLogin ? null : token },
        null,
        null,
        new GetAccountStatusResultHandler(),
        typeof(GetAccountStatusSoapResult));

      return (GetAccountStatusSoapResult)res;
    }

    /// <summary>
    /// Tries the newer settings call first; any exception is logged and the older call is made with
    /// the same arguments and handler.
    /// </summary>
    public async Task<Policy> GetDefaultSettings()
    {
      var token = GetToken();
      try
      {
        var res = await CallSoapServiceForSpecificResultAsync(
                    METHOD_GET_DEFAULT_SETTINGS_2,
                    new object[] { IsSecureLogin ? null : token },
                    null,
                    null,
                    new GetDefaultSettingsResultHandler(true),
                    typeof(GetDefaultSettingsSoapResult));

        var soapResult = (GetDefaultSettingsSoapResult)res;
        return soapResult.Result;
      }
      catch (Exception ex)
      {
        this.LogE("", ex);

        var res = await CallSoapServiceForSpecificResultAsync(
                    METHOD_GET_DEFAULT_SETTINGS,
                    new object[] { IsSecureLogin ? null : token },
                    null,
                    null,
                    new GetDefaultSettingsResultHandler(true),
                    typeof(GetDefaultSettingsSoapResult));

        var soapResult = (GetDefaultSettingsSoapResult)res;
        return soapResult.Result;
      }
    }

    /// <summary>
    /// The reply text from UnshareFile is dropped; when no exception is thrown the result is always
    /// success.
    /// </summary>
    public async Task<YesNoSoapResult> UnshareShareItems(string shareIDs, string shareGroupGuid)
    {
      return await Task.Run(() =>
      {
        UnshareFile(shareIDs, shareGroupGuid);
        return (YesNoSoapResult)new YesNoSoapResult { ErrorCode = 0, Result = true };
      });
    }

    public string UnshareFile(string shareIDs, string shareGroupGuid)
    {
      string token = GetToken();
      if (WsVersion >= new Version(5, 2))
      {
        return CallSoapServiceForSpecificResult(METHOD_DELETE_SHARED_LINK,
                                                new object[] { shareIDs, IsSecureLogin ? null : token },
                                                null,
                                                null,
                                                new UnshareFileResultHandler(),
                                                typeof(SoapResult))?.ToString() ?? "";
      }
      else if (WsVersion >= new Version(5, 1))
      {
        return CallSoapServiceForSpecificResult(METHOD_DELETE_SHARED_LINK_2,
                                                new object[] { shareGroupGuid, IsSecureLogin ? null : token },
                                                null,
                                                null,
                                                new UnshareFileResultHandler(),
                                                typeof(SoapResult))?.ToString() ?? "";
      }
      else
      {
        return CallSoapServiceForSpecificResult(METHOD_DELETE_SHARED_LINK,
                                                new object[] { shareIDs, IsSecureLogin ? null : token },
                                                null,
                                                null,
                                                new UnshareFileResultHandler(),
                                                typeof(SoapResult))?.ToString() ?? "";
      }
    }

    /// <summary>
    /// An empty driveId becomes null; a non-numeric one makes int.Parse throw inside the task, so
    /// the error comes out at the await.
    /// </summary>
    public async Task<ShareExternalSoapResult> ShareItems(EsShare.ShareFileInfo[] documents, ShareRecipientInfo[] recipients, DateTime validityUtc, bool noExpiry, string subject, string message,
      bool isOtpRequired, bool isViewOnly, int numberOfDownloads, NotificationState notificationState, bool doNotSendEmail = false, string driveId = null, bool? isSharedDrive = null)
    {
      ShareExternalSoapResult res = await Task.Run(() => _ShareItems(documents, recipients, validityUtc, noExpiry, subject, message, isOtpRequired,
                                                      isViewOnly, numberOfDownloads, notificationState, doNotSendEmail, string.IsNullOrEmpty(driveId) ? (int?)null : int.Parse(driveId), isSharedDrive));

      return res;
    }

    /// <summary>
    /// Converts the documents to the newer type and builds one options object: view-only gives View
    /// mode, otherwise Update, and SendAll also sets SendAllNotifications.
    /// </summary>
    public ShareExternalSoapResult _ShareItems(EsShare.ShareFileInfo[] documents, ShareRecipientInfo[] recipients, DateTime validityUtc, bool noExpiry, string subject, string message,
      bool isOtpRequired, bool isViewOnly, int numberOfDownloads, NotificationState notificationState, bool doNotSendEmail = false, int? driveId = null, bool? isSharedDrive = null)
    {
      var token = GetToken();

      var shareItemsOptions = new ShareItemsOptions()
      {
        DriveId = driveId,
        Documents = ConvertShareFileInfo(documents),
        Recipients = recipients,
        ExpiryDate = validityUtc,
        NoExpiry = noExpiry,
        Message = message,
        OtpRequired = isOtpRequired,
        SendAllNotifications = notificationState == NotificationState.SendAll,
        Mode = isViewOnly ? ShareMode.View : ShareMode.Update,
        Subject = subject,
        Token = IsSecureLogin ? null : token,
        DoNotSendEmails = doNotSendEmail,
        NumberOfDownload = numberOfDownloads,
        Notifications = notificationState,
        IsSharedDrive = isSharedDrive
      };

      return (ShareExternalSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_SHARE_ITEMS,
                                                                        new object[] { shareItemsOptions },
                                                                        null,
                                                                        null,
                                                                        new ShareExternalResultHandler(),
                                                                        typeof(ShareExternalSoapResult));
    }

    public async Task<YesNoSoapResult> UpdateShareItems(ShareInfoToUpdate[] shareInfos)
    {
      return await Task.Run(() => UpdateShareInfo(shareInfos));
    }

    /// <summary>
    /// Under secure login the options carry a null token and the auth data carries the credentials.
    /// </summary>
    public YesNoSoapResult UpdateShareInfo(ShareInfoToUpdate[] shareInfos)
    {
      var token = GetToken();

      var updateSharedInfoOptions = new UpdateSharedInfoOptions()
      {
        InfoToUpdate = shareInfos,
        Token = IsSecureLogin ? null : token
      };

      return (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_UPDATE_SHARE_INFO,
                                                                new object[] { updateSharedInfoOptions },
                                                                null,
                                                                null,
                                                                new YesNoResultHandler(),
                                                                typeof(YesNoSoapResult));
    }

    /// <summary>
    /// The storage id is parsed inside the task, so a non-numeric value surfaces at the await; an
    /// empty one becomes null.
    /// </summary>
    public async Task<CreateUploadRequestSoapResult> CreateFileRequest(string session, string storageId, EsShare.ExternalRecipient[] extRecs, DateTime validity, bool noExpiry, long fileSize, string[] fileExt, int uploadNumber,
      bool isOtpRequired, string subject, string message, NotificationState notificationState, bool isUseExistingSettings)
    {
      return await Task.Run(() =>
        (CreateUploadRequestSoapResult)CreateUploadRequest(session, string.IsNullOrEmpty(storageId) ? (int?)null : int.Parse(storageId), extRecs, validity, noExpiry, fileSize, fileExt, uploadNumber, isOtpRequired, subject, message, notificationState, isUseExistingSettings)
      );
    }

    public SoapResult CreateUploadRequest(string session, int? storageId, EsShare.ExternalRecipient[] extRecs, DateTime validity, bool noExpiry, long fileSize, string[] fileExt, int uploadNumber,
      bool isOtpRequired, string subject, string message, NotificationState notificationState, bool isUseExistingSettings)
    {
      var token = GetToken();
      // Rounds through the "{0:0}" format before converting, against local time. For example a
      // validity 90.6 minutes ahead gives "91", then 91. Only the legacy branch uses it.
      int numberOfMinutes = System.Convert.ToInt32(string.Format("{0:0}", (validity - DateTime.Now).TotalMinutes));
      if (WsVersion >= new Version(6, 0, 71, 17))
      {
        var extRecp = ConvertExternalRecipient(extRecs);
        var createUploadRequestOptions = new CreateUploadRequestOptions()
        {
          ExpiryDate = validity,
          NoExpiry = noExpiry,
          FileExtensions = fileExt,
          FileSize = fileSize,
          Message = message,
          NumberOfUpload = uploadNumber,
          OtpRequired = isOtpRequired,
          Notifications = notificationState,
          Subject = subject,
          Token = IsSecureLogin ? null : token,
          UseCurrentSettings = isUseExistingSettings
        };

        // The storage id is sent only when the last login reported this feature as true; false or
        // null omit it.
        if (IsSupportFRonCommonDrives == true)
        {
          createUploadRequestOptions.StorageSpaceId = storageId;
        }

        return CallSoapServiceForSpecificResult(METHOD_SHARE_CREATE_UPLOAD_REQUEST,
                                                new object[] { createUploadRequestOptions, extRecp, session },
                                                null,
                                                null,
                                                new CreateUploadRequestResultHandler(),
                                                typeof(CreateUploadRequestSoapResult));
      }
      else
      {
        return CallSoapServiceForSpecificResult(METHOD_CREATE_UPLOAD_REQUEST,
                                                new object[] { IsSecureLogin ? null : token,
                                                             session,
                                                             extRecs,
                                                             numberOfMinutes,
                                                             fileSize,
                                                             fileExt,
                                                             uploadNumber,
                                                             isOtpRequired,
                                                             subject,
                                                             message,
                                                             notificationState == NotificationState.SendAll,
                                                             isUseExistingSettings},
                                                null,
                                                null,
                                                new CreateUploadRequestResultHandler(),
                                                typeof(SoapResult));
      }
    }

    /// <summary>
    /// GetToken is called only when the session is not a secure login, so it cannot start a login
    /// here when the session is secure.
    /// </summary>
    public SoapResult CreateExternalGroup(string groupName, EsShare2.ExternalRecipient[] externalRecipients)
    {
      var options = new CreateExternalGroupOptions()
      {
        Name = groupName,
        Token = IsSecureLogin ? null : GetToken(),
        Users = externalRecipients
      };

      return CallSoapServiceForSpecificResult(METHOD_CREATE_EXTERNAL_GROUP,
                                              new object[] { options },
                                              null,
                                              null,
                                              new CreateExternalGroupResultHandler(),
                                              typeof(SoapResult));
    }

    /// <summary>
    /// The reply is handled as a yes/no result even though the return type is the plain SoapResult
    /// base.
    /// </summary>
    public SoapResult DeleteExternalRecipient(int recipientId, ShareRecipientType recipientType)
    {
      var options = new DeleteExternalRecipientOptions()
      {
        Token = IsSecureLogin ? null : GetToken(),
        RecipientId = recipientId,
        RecipientType = recipientType
      };

      return CallSoapServiceForSpecificResult(METHOD_DELETE_EXTERNAL_RECIPIENT,
                                              new object[] { options },
                                              null,
                                              null,
                                              new YesNoResultHandler(),
                                              typeof(YesNoSoapResult));
    }

    /// <summary>
    /// storageId is accepted but not passed on.
    /// </summary>
    public async Task<YesNoSoapResult> UpdateFileRequest(string session, string storageId, int uplaodRequestId, EsShare.ExternalRecipient[] extRecs, EsShare.ExternalRecipient[] recsCreate, int[] recsDel, DateTime validity, bool noExpiry,
      bool isOtpRequired, NotificationState notificationState, bool doNotSendEmail = false)
    {
      return await Task.Run(() =>
        (YesNoSoapResult)UpdateUploadRequest(session, uplaodRequestId, extRecs, recsCreate, recsDel, validity, noExpiry, isOtpRequired, notificationState, doNotSendEmail)
      );
    }

    /// <summary>
    /// Builds one update request: only the first recipient in extRecs updates the request, recsDel
    /// lists IDs to delete, and recsCreate adds new recipients. The token is always sent here, even
    /// under secure login.
    /// </summary>
    public SoapResult UpdateUploadRequest(string session, int uplaodRequestId, EsShare.ExternalRecipient[] extRecs, EsShare.ExternalRecipient[] recsCreate, int[] recsDel, DateTime validity, bool noExpiry,
      bool isOtpRequired, NotificationState notificationState, bool doNotSendEmail = false)
    {
      var token = GetToken();
      int numberOfMinutes = System.Convert.ToInt32(string.Format("{0:0}", (validity - DateTime.Now).TotalMinutes));
      // extRecs must be non-null, since the conversion reads its Length.
      var extRec = ConvertExternalRecipient(extRecs);
      // An empty recipient array gives no update entry, and RequestToUpdate is then null.
      var upldRequestToUpdate = extRec?.Count() <= 0 ? null : new UploadRequestToUpdate()
      {
        Recipient =extRec.Length>0? extRec[0] :  null,
        UploadRequestId = uplaodRequestId
      };
      var updateSettings = new UpdateSettings()
      {
        ExpireDate = validity,
        NoExpiry = noExpiry,
        OtpRequired = isOtpRequired,
        SendAllNotifications = notificationState == NotificationState.SendAll,
        DoNotSendEmails = doNotSendEmail,
        Notifications = notificationState
      };

      // recsCreate is converted only when given; a null array leaves RequestToCreate null.
      var updateUploadRequestOptions = new UpdateUploadRequestOptions()
      {
        RequestToUpdate = upldRequestToUpdate == null ? null : new UploadRequestToUpdate[] { upldRequestToUpdate },
        RequestToDelete = recsDel,
        RequestToCreate = recsCreate == null ? null : ConvertExternalRecipient(recsCreate),
        Session = session,
        Settings = updateSettings,
        Token = token
      };

      return CallSoapServiceForSpecificResult(METHOD_SHARE_UPDATE_UPLOAD_REQUEST,
                                              new object[] { updateUploadRequestOptions },
                                              null,
                                              null,
                                              new YesNoResultHandler(),
                                              typeof(YesNoSoapResult));
    }

    /// <summary>
    /// IDs are sent as one comma list, for example [3, 7] becomes "3,7". The reply text is dropped
    /// and success is reported when nothing throws.
    /// </summary>
    public async Task<YesNoSoapResult> ShareResendEmails(int[] shareIds)
    {
      await Task.Run(() => ResendEmail(string.Join(",", shareIds.Select(id => id.ToString()))));
      return new YesNoSoapResult { Result = true };
    }

    /// <summary>
    /// Returns the reply's Result as text, or an empty string when either the reply or its Result
    /// is null.
    /// </summary>
    public string ResendEmail(string sharedIDs)
    {
      string token = GetToken();
      return CallSoapServiceForSpecificResult(METHOD_RESEND_EMAIL,
                                              new object[] { IsSecureLogin ? null : token, sharedIDs },
                                              null,
                                              null,
                                              new ResendEmailResultHandler(),
                                              typeof(SoapResult))?.Result?.ToString() ?? "";
    }

    /// <summary>
    /// Legacy parameterless call; the overload with a session argument uses Share.GetUploadRequests
    /// instead.
    /// </summary>
    public GetUploadRequestsSoapResult GetUploadRequests()
    {
      string token = GetToken();
      return (GetUploadRequestsSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_UPLOAD_REQUESTS,
                                                                          new object[] { IsSecureLogin ? null : token },
                                                                          null,
                                                                          null,
                                                                          new GetUploadRequestsSoapHandler(),
                                                                          typeof(GetUploadRequestsSoapResult));
    }

    /// <summary>
    /// The explicit null picks the session overload; a call with no argument would bind to the
    /// parameterless legacy method.
    /// </summary>
    public Task<GetUploadRequestsSoapResult> GetFileRequests()
    {
      return Task.Run(() => { return GetUploadRequests((string)null); });
    }

    public Task<GetUploadRequestsSoapResult> GetFileRequest(string session)
    {
      return Task.Run(() => GetUploadRequests(session));
    }

    /// <summary>
    /// Deleted requests are always included. Filtering out the sender's own requests applies only
    /// when a session is given, so a null session returns everything.
    /// </summary>
    public GetUploadRequestsSoapResult GetUploadRequests(string session = null)
    {
      var token = GetToken();

      var options = new GetUploadRequestsOptions()
      {
        Token = token,
        Session = session,
        IncludeDeleted = true,
        FilterOutToSender = session != null
      };

      return (GetUploadRequestsSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_UPLOAD_REQUESTS,
                                                    new object[] { options },
                                                    null,
                                                    null,
                                                    new GetUploadRequestsResultHandler(),
                                                    typeof(GetUploadRequestsSoapResult));
    }

    public async Task<YesNoSoapResult> DeleteFileRequest(int[] fileRequestIds)
    {
      await Task.Run(() => DeleteUploadRequests(fileRequestIds));
      return (YesNoSoapResult)new YesNoSoapResult { ErrorCode = 0, Result = true };
    }

    /// <summary>
    /// Reply text comes back like ResendEmail: Result as text, or an empty string.
    /// </summary>
    public string DeleteUploadRequests(int[] requestIDs)
    {
      string token = GetToken();
      return CallSoapServiceForSpecificResult(METHOD_DELETE_UPLOAD_REQUEST,
                                              new object[] { IsSecureLogin ? null : token, requestIDs },
                                              null,
                                              null,
                                              new DeleteUploadRequestResultHandler(),
                                              typeof(SoapResult))?.Result?.ToString() ?? "";
    }

    /// <summary>
    /// Group members come back in the same result type and through the same handler as
    /// GetRecipientList.
    /// </summary>
    public GetUsersToShareSoapResult GetUsersFromGroup(int groupId, bool isExternal = false)
    {
      var token = GetToken();

      var options = new GetUsersFromGroupOptions()
      {
        Token = token,
        GroupId = groupId,
        IsExternal = isExternal
      };

      return (GetUsersToShareSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_USERS_FROM_GROUP,
                                                        new object[] { options },
                                                        null,
                                                        null,
                                                        new GetRecipientListResultHandler(),
                                                        typeof(GetUsersToShareSoapResult));
    }

    public async Task<YesNoSoapResult> FileRequestResendEmails(int[] fileRequestIds)
    {
      await Task.Run(() => ResendRequestEmail(fileRequestIds));
      return new YesNoSoapResult { Result = true };
    }

    public string ResendRequestEmail(int[] requestIDs)
    {
      string token = GetToken();
      return CallSoapServiceForSpecificResult(METHOD_RESEND_REQUEST_EMAIL,
                                              new object[] { IsSecureLogin ? null : token, requestIDs },
                                              null,
                                              null,
                                              new ResendRequestEmailResultHandler(),
                                              typeof(SoapResult))?.Result?.ToString() ?? "";
    }

    /// <summary>
    /// Copies URL, size and both modification times into the newer type; a null array throws at
    /// Length.
    /// </summary>
    private EsShare2.ShareFileInfo[] ConvertShareFileInfo(EsShare.ShareFileInfo[] Documents)
    {
      var doc = new EsShare2.ShareFileInfo[Documents.Length];
      for (var i = 0; i < Documents.Length; i++)
      {
        var item = Documents[i];
        var _doc = new EsShare2.ShareFileInfo()
        {
          DocumentUrl = item.DocumentUrl,
          FileSize = item.FileSize,
          LastModifiedDateTime = item.LastModifiedDateTime,
          LastModifiedUnixTime = item.LastModifiedUnixTime
        };
        doc[i] = _doc;
      }

      return doc;
    }

    /// <summary>
    /// Copies email, full name and mobile only; the output has the same length and order as the
    /// input.
    /// </summary>
    private EsShare2.ExternalRecipient[] ConvertExternalRecipient(EsShare.ExternalRecipient[] Recipients)
    {
      var recp = new EsShare2.ExternalRecipient[Recipients.Length];
      for (var i = 0; i < Recipients.Length; i++)
      {
        var item = Recipients[i];
        var _recp = new EsShare2.ExternalRecipient()
        {
          Email = item.Email,
          Fullname = item.Fullname,
          Mobile = item.Mobile
        };
        recp[i] = _recp;
      }

      return recp;
    }

    public GetUsersToShareSoapResult GetUsersToShare(bool isOnlyExternalUsers, bool isOnlyInternalUsers = false, string filterQuery = null)
    {
      string token = GetToken();
      return (GetUsersToShareSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_USERS_TO_SHARE,
                                                 new object[] { new GetUsersToShareOptions() { Token = IsSecureLogin ? null : token, OnlyExternalUsers = isOnlyExternalUsers, OnlyInternalUsers = isOnlyInternalUsers, FilterQuery = filterQuery } },
                                                 null,
                                                 null,
                                                 new GetUsersToShareResultHandler(),
                                                 typeof(GetUsersToShareSoapResult));
    }

    /// <summary>
    /// driveId is accepted but not passed on.
    /// </summary>
    public Task<GetUsersToShareSoapResult> GetRecipients(string driveId, bool includeExternalUsers, bool includeInternalUsers = false,
                                                         bool includeGroups = false, bool includeExternalGroups = false, string filterQuery = null)
    {
      return Task.Run(() => GetRecipientList(includeExternalUsers, includeInternalUsers, includeGroups, includeExternalGroups, filterQuery));
    }

    public GetUsersToShareSoapResult GetRecipientList(bool includeExternalUsers, bool includeInternalUsers = false,
                                                      bool includeGroups = false, bool includeExternalGroups = false, string filterQuery = null)
    {
      var token = GetToken();

      return (GetUsersToShareSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_RECIPIENT_LIST,
                                                 new object[] { new GetRecipientListOptions()
                                                 {
                                                   Token = IsSecureLogin ? null : token,
                                                   IncludeExternalUsers = includeExternalUsers,
                                                   IncludeInternalUsers = includeInternalUsers,
                                                   IncludeGroups = includeGroups,
                                                   IncludeExternalGroups = includeExternalGroups,
                                                   FilterQuery = filterQuery
                                                 } },
                                                 null,
                                                 null,
                                                 new GetRecipientListResultHandler(),
                                                 typeof(GetUsersToShareSoapResult));
    }

    /// <summary>
    /// The four shared-list helpers below all filter out items shared to the sender and keep link
    /// validation on.
    /// </summary>
    public Task<GetFileListSoapResult> GetSharedIn()
    {
      return Task.Run(() => GetSharedList(true, null, null, null, true, false));
    }

    public Task<GetFileListSoapResult> GetSharedInList(string folderPath, int shareId)
    {
      return Task.Run(() => GetSharedList(true, folderPath, shareId, null, true, false));
    }

    public Task<GetFileListSoapResult> GetSharedOut()
    {
      return Task.Run(() => GetSharedList(false, null, null, null, true, false));
    }

    public Task<GetFileListSoapResult> GetSharedOutPath(string driveName, string relPath)
    {
      // Parsed before Task.Run, so a non-numeric name throws at once rather than in the task;
      // blank or whitespace gives null.
      int? driveId = !string.IsNullOrWhiteSpace(driveName) ? int.Parse(driveName) : ((int?)null);

      return Task.Run(() => GetSharedList(false, null, null, relPath, true, false, false, driveId));
    }

    /// <summary>
    /// isSharedIn picks incoming or outgoing shares; shareId with folderPath lists inside one
    /// shared folder, and fileUrl with driveId asks about one file link.
    /// </summary>
    public GetFileListSoapResult GetSharedList(bool isSharedIn, string folderPath, int? shareId, string fileUrl, bool isFilterOutSharedToSender,
      bool skipValidateLinks, bool isUnderApproval = false, int? driveId = null)
    {
      string token = GetToken();
      var options = new GetSharedListOptions()
      {
        FileLinkDriveId = driveId,
        Token = IsSecureLogin ? null : token,
        SharedInList = isSharedIn,
        SharedFolderId = shareId,
        SharedFolderRelativePath = folderPath,
        FileLink = fileUrl,
        FilterOutSharedToSender = isFilterOutSharedToSender,
        SkipValidateLinks = skipValidateLinks,
        IsUnderApproval = isUnderApproval
      };

      return (GetFileListSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_SHARED_LIST,
                                                new object[]
                                                {
                                                  options
                                                },
                                                null,
                                                null,
                                                new GetFileListSoapHandler(),
                                                typeof(GetFileListSoapResult));
    }

    /// <summary>
    /// driveId is accepted but not passed on; the lookup is by path and not detailed.
    /// </summary>
    public Task<GetSharedStoragesSoapResult> GetSharedStorageByPath(string driveId, string byUrl)
    {
      return Task.Run(() => GetSharedStorages(false, byUrl, false));
    }

    public Task<GetSharedStoragesSoapResult> GetSharedStorages()
    {
      return Task.Run(() => GetSharedStorages(false, null, true));
    }

    /// <summary>
    /// After the call, each storage name is passed through Constants.ValidateStorageName; when that
    /// changes the name, the last place the old name appears in StorageUrl is replaced with the new
    /// one.
    /// </summary>
    public GetSharedStoragesSoapResult GetSharedStorages(bool byRecipient, string byUrl, bool detailed)
    {
      string token = GetToken();

      var options = new GetSharedStoragesOptions()
      {
        Token = IsSecureLogin ? null : token,
        ByRecipient = byRecipient,
        Path = byUrl,
        Detailed = detailed
      };

      var getSoapResult = (GetSharedStoragesSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_SHARED_STORAGES,
                                                         new object[] { options },
                                                         null,
                                                         null,
                                                         new GetSharedStoragesResultHandler(),
                                                         typeof(GetSharedStoragesSoapResult));

      if (getSoapResult != null && getSoapResult.Result != null)
      {
        getSoapResult.Result.ForEach(s =>
        {
          if (!string.IsNullOrEmpty(s.StorageName))
          {
            var storageName = s.StorageName;
            s.StorageName = Constants.ValidateStorageName(s.StorageName);
            if (!storageName.Equals(s.StorageName))
            {
              // Only the last occurrence is replaced, so for a URL ending ".../X" with name X
              // changed to Y it ends ".../Y"; when the old name is not in the URL, the URL stays
              // as it was.
              int index = s.StorageUrl.LastIndexOf(storageName);
              if (index > -1)
              {
                var storageUrl = s.StorageUrl;
                s.StorageUrl = storageUrl.Remove(index, storageName.Length).Insert(index, s.StorageName);
              }
            }
          }
        });
      }

      return getSoapResult;
    }

    /// <summary>
    /// Wraps only the token; the ESOptions instance gets NewErrorCodes set by CallSoapService.
    /// </summary>
    public GetCopyFromSharedStoragesSoapResult GetCopyFromSharedStorages()
    {
      string token = GetToken();

      return (GetCopyFromSharedStoragesSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_DISTINCT_SHARED_STORAGES,
                                                         new object[] { new ESOptions { Token = IsSecureLogin ? null : token } },
                                                         null,
                                                         null,
                                                         new GetCopyFromSharedStoragesResultHandler(),
                                                         typeof(GetCopyFromSharedStoragesSoapResult));
    }

    /// <summary>
    /// The storage type is sent as its enum name, before the options object in the parameter list.
    /// </summary>
    public YesNoSoapResult ShareStorage(string storageName, string storageUrl, StorageType storageType, ShareStorageRecipient[] recipients,
      DateTime? expiry, int capacity, bool autoDelete, int? parentId, bool isOtp, long maxFileSize, int[] documentTags)
    {
      string token = GetToken();

      return (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_SHARE_STORAGE,
                                                 new object[] { storageUrl, storageType.ToString(), new ShareStorageOptions()
                                                 {
                                                   Token = IsSecureLogin ? null : token,
                                                   Recipients = recipients,
                                                   StorageName = storageName,
                                                   ExpiryDate = expiry,
                                                   Capacity = capacity,
                                                   AutoDelete = autoDelete,
                                                   ParentId = parentId,
                                                   OTPRequired= isOtp,
                                                   FileSizeLimit = maxFileSize,
                                                   DocumentTags = documentTags
                                                 } },
                                                 null,
                                                 null,
                                                 new YesNoResultHandler(),
                                                 typeof(YesNoSoapResult));
    }

    public YesNoSoapResult UpdateSharedStorages(UpdateSharedStorage[] sharedStorages, DateTime? expiry, int capacity, bool autoDelete, bool isOtp, long maxFileSize, int[] documentTags)
    {
      string token = GetToken();

      return (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_UPDATE_SHARED_STORAGES,
                                                              new object[] { new UpdateSharedStoragesOptions()
                                                              {
                                                                Token = IsSecureLogin ? null : token,
                                                                SharedStorages = sharedStorages,
                                                                ExpiryDate = expiry,
                                                                Capacity = capacity,
                                                                AutoDelete = autoDelete,
                                                                OTPRequired = isOtp,
                                                                FileSizeLimit = maxFileSize,
                                                                DocumentTags = documentTags
                                                 } },
                                                              null,
                                                              null,
                                                              new YesNoResultHandler(),
                                                              typeof(YesNoSoapResult));
    }

    /// <summary>
    /// driveId and relPath are accepted but not passed on; permissionIds are sent as shared storage
    /// IDs.
    /// </summary>
    public Task<YesNoSoapResult> DeleteSharedStorages(string driveId, string relPath, int[] permissionIds)
    {
      return Task.Run(() => DeleteSharedStorages(permissionIds));
    }

    public YesNoSoapResult DeleteSharedStorages(int[] sharedStoragesIds)
    {
      string token = GetToken();

      return (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_DELETE_SHARED_STORAGES,
                                                  new object[] { new DeleteSharedStoragesOptions()
                                                  {
                                                    Token = IsSecureLogin ? null : token,
                                                    IdList = sharedStoragesIds
                                                  } },
                                                  null,
                                                  null,
                                                  new YesNoResultHandler(),
                                                  typeof(YesNoSoapResult));
    }

    public Task<GuidSoapResult> ZipSharedFiles(int shareId, IEnumerable<string> files, string zipName, bool isSharedOut)
    {
      return Task.Run(() => _ZipSharedFiles(shareId, files, zipName, isSharedOut));
    }

    /// <summary>
    /// Wraps every file in one entry for a single share; the file sequence is read once by ToArray.
    /// The token is always sent, even under secure login.
    /// </summary>
    public GuidSoapResult _ZipSharedFiles(int shareId, IEnumerable<string> files, string zipName, bool isSharedOut)
    {
      string token = GetToken();
      var zipSharedFileInfo = new ZipSharedFileInfo[]
      {
        new ZipSharedFileInfo() { FileList = files.ToArray(), ShareID = shareId }
      };

      var zipSharedFilesOptions = new ZipSharedFilesOptions()
      {
        Files = zipSharedFileInfo,
        ZipName = zipName,
        IsSharedOut = isSharedOut,
        Token = token
      };

      return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_ZIP_FILES,
                                              new object[] { zipSharedFilesOptions },
                                              null,
                                              null,
                                              new ZipSharedFilesResultHandler(),
                                              typeof(GuidSoapResult));
    }

    public Task<GuidSoapResult> ZipFileRequests(IEnumerable<int> fileRequestsIds, string zipName)
    {
      return Task.Run(() => _ZipFileRequests(fileRequestsIds, zipName));
    }

    /// <summary>
    /// Like _ZipSharedFiles, the token is always sent and the request IDs are read once by ToArray.
    /// </summary>
    public GuidSoapResult _ZipFileRequests(IEnumerable<int> fileRequestsIds, string zipName)
    {
      string token = GetToken();

      var options = new ZipFileRequestFoldersOptions()
      {
        FileRequestIds = fileRequestsIds.ToArray(),
        ZipName = zipName,
        Token = token
      };

      return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_ZIP_FILE_REQUEST_FOLDERS,
                                              new object[] { options },
                                              null,
                                              null,
                                              new ZipSharedFilesResultHandler(),
                                              typeof(GuidSoapResult));
    }

    public Task<GetOperationStatusSoapResult> GetOperation(Guid operationId)
    {
      return Task.Run(() => GetOperationStatus(operationId));
    }

    public GetOperationStatusSoapResult GetOperationStatus(Guid operationId)
    {
      string token = GetToken();
      return (GetOperationStatusSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_OPERATION_STATUS,
                                                new object[] { new OperationOptions()
                                                {
                                                  Token = IsSecureLogin ? null : token,
                                                  OperationGuid = operationId
                                                } },
                                                null,
                                                null,
                                                new GetOperationStatusResultHandler(),
                                                typeof(GetOperationStatusSoapResult));
    }

    /// <summary>
    /// Copies the cancel reply field by field into the yes/no type used by the async interface.
    /// </summary>
    public async Task<YesNoSoapResult> CancelOperation(Guid operationId)
    {
      var cancelOperationResult = await Task.Run(() => _CancelOperation(operationId));

      return new YesNoSoapResult()
      {
        ErrorCode = cancelOperationResult.ErrorCode,
        ErrorMessage = cancelOperationResult.ErrorMessage,
        ErrorDetails = cancelOperationResult.ErrorDetails,
        Result = cancelOperationResult.Result
      };
    }

    public CancelOperationSoapResult _CancelOperation(Guid operationId)
    {
      string token = GetToken();
      return (CancelOperationSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_CANCEL_OPERATION,
                                                new object[] { new CancelOperationOptions()
                                                {
                                                  Token = IsSecureLogin ? null : token,
                                                  OperationGuid = operationId
                                                } },
                                                null,
                                                null,
                                                new CancelOperationResultHandler(),
                                                typeof(CancelOperationSoapResult));
    }

    public Task<GetOperationResultSoapResult> GetOperationResult(Guid operationId)
    {
      return Task.Run(() => _GetOperationResult(operationId, false));
    }

    /// <summary>
    /// Returns null without a call once the server is known to lack the method. The first no-method
    /// error whose message contains that method's identifier sets the flag and returns null; any
    /// other error is rethrown. Init clears the flag.
    /// </summary>
    public GetOperationResultSoapResult _GetOperationResult(Guid operationId, bool? isExternal = false)
    {
      string token = GetToken();
      GetOperationResultSoapResult result = null;
      if (!fNoOperationResult)
      {
        try
        {
          var options = new OperationOptions()
          {
            Token = IsSecureLogin ? null : token,
            OperationGuid = operationId,
            IsExternal = isExternal == true
          };

          result = (GetOperationResultSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_OPERATION_RESULT,
                                                    new object[] { options },
                                                    null,
                                                    null,
                                                    new GetOperationResultResultHandler(),
                                                    typeof(GetOperationResultSoapResult));
        }
        catch (SoapHandlerException ex)
        {
          fNoOperationResult = ex.ErrorCode == EXCEPTION_CODE_NO_METHOD_ERROR &&
                               ex.ErrorMessage != null &&
                               ex.ErrorMessage.Contains("http://tempuri.org/GetOperationResult.");

          if (!fNoOperationResult)
          {
            throw;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Sends a single share with its file list; the array order of files is kept in the request.
    /// </summary>
    public ShareGetThumbnailInfoSoapResult GetThumbnailInfo(bool isSharedIn, int shareId, string[] files)
    {
      var token = GetToken();
      return (ShareGetThumbnailInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_THUMBNAIL_INFO,
                                                new object[] { new GetShareThumbnailInfoOptions
                                                {
                                                  Token = IsSecureLogin ? null : token,
                                                  ShareIn = isSharedIn,
                                                  FileShares = new ShareItemThumbnailRequest[]
                                                  {
                                                    new ShareItemThumbnailRequest
                                                    {
                                                      ShareId = shareId,
                                                      Files = files
                                                    }
                                                  }
                                                } },
                                                null,
                                                null,
                                                new ShareGetThumbnailInfoResultHandler(),
                                                typeof(ShareGetThumbnailInfoSoapResult));
    }

    public GetSharedPathSoapResult GetSharedPath(System.Guid shareId)
    {
      string token = GetToken();

      return (GetSharedPathSoapResult)CallSoapServiceForSpecificResult(METHOD_SHARE_GET_SHARED_PATH,
                                                new object[] { new GetSharedPathOptions()
                                                {
                                                  Token = IsSecureLogin ? null : token,
                                                  Guid = shareId
                                                } },
                                                null,
                                                null,
                                                new GetSharedPathResultHandler(),
                                                typeof(GetSharedPathSoapResult));
    }

    /// <summary>
    /// The drive id is parsed inside the task, so a non-numeric value throws at the await.
    /// </summary>
    public Task<YesNoSoapResult> RemoveMyAccess(string driveId)
    {
      return Task.Run(() => RemoveMyAccess((int.Parse(driveId))));
    }

    public YesNoSoapResult RemoveMyAccess(int storageId)
    {
      string token = GetToken();

      return CallSoapServiceForSpecificResult<YesNoSoapResult>(METHOD_REMOVE_MY_ACCESS,
                                new object[] { new RemoveMyAccessOptions()
                                {
                                  Token = IsSecureLogin ? null : token,
                                  SharedStorageId = storageId
                                } },
                                null,
                                null,
                                new YesNoResultHandler());
    }

    /// <summary>
    /// Only the Result flag is carried into the returned value.
    /// </summary>
    public async Task<YesNoSoapResult> SharedStoragesResendEmails(string driveId, string path, int[] sharedStorageIds)
    {
      var res = await Task.Run(() => ResendSharedStoragesEmails(sharedStorageIds));
      return new YesNoSoapResult() { Result = res.Result };
    }

    public YesNoResult ResendSharedStoragesEmails(int[] sharedStorageIds)
    {
      string token = GetToken();

      var options = new ResendSharedStoragesEmailsOptions()
      {
        Token = IsSecureLogin ? null : token,
        IdList = sharedStorageIds,
      };

      return CallSoapServiceForSpecificResult<YesNoResult>(METHOD_RESEND_SHARED_STORAGES_EMAILS,
                                new object[] { options },
                                null,
                                null,
                                new YesNoResultHandler());
    }

    /// <summary>
    /// Result is cast to the tag-category sequence; error fields are copied as they are.
    /// </summary>
    public async Task<SoapResult<IEnumerable<DocumentTagCategory>>> GetAllDocumentTags()
    {
      var res = await Task.Run(() => GetDocumentTags());
      var value = (IEnumerable<DocumentTagCategory>)res.Result;

      return new SoapResult<IEnumerable<DocumentTagCategory>>()
      {
        ErrorCode = res.ErrorCode,
        ErrorMessage = res.ErrorMessage,
        ErrorDetails = res.ErrorDetails,
        Result = value
      };
    }

    public SoapResult GetDocumentTags()
    {
      string token = GetToken();

      return CallSoapServiceForSpecificResult(METHOD_GET_DOCUMENT_TAGS,
                                new object[] { new ESOptions()
                                {
                                  Token = IsSecureLogin ? null : token
                                } },
                                null,
                                null,
                                new GetDocumentTagsResultHandler(),
                                typeof(SoapResult));
    }

    /// <summary>
    /// ErrorCode is always 0 here, because GetCheckedOutFiles throws on a non-zero code.
    /// </summary>
    public Task<SoapResult<IEnumerable<CheckedOutUserFileInfo>>> GetCheckedOutItems()
    {
      return Task.Run(() =>
      {
        var res = GetCheckedOutFiles();
        return new SoapResult<IEnumerable<CheckedOutUserFileInfo>>() { ErrorCode = 0, Result = res };
      });
    }

    /// <summary>
    /// A non-zero error code is thrown through the base throw helper under this method's name;
    /// otherwise Result is read as an array and returned as a list.
    /// </summary>
    public List<CheckedOutUserFileInfo> GetCheckedOutFiles()
    {
      var opts = new ESOptions
      {
        Token = IsSecureLogin ? null : GetToken()
      };

      var res = CallSoapServiceForSpecificResult(METHOD_GET_CHECKED_OUT_FILES,
         new object[] { opts },
         null,
         null,
         new GetCheckedOutFilesResultHandler(),
         typeof(SoapResult));

      if (res.ErrorCode != 0)
      {
        ThrowDorviVioError(METHOD_GET_CHECKED_OUT_FILES, res);
      }

      var val = res.Result as CheckedOutUserFileInfo[];

      // Return as list.
      return val.ToList();
    }

    /// <summary>
    /// The token is passed as a bare string parameter, not inside an options object.
    /// </summary>
    public GetFavoritesResult GetFavoritesAll()
    {
      string token = IsSecureLogin ? null : GetToken();

      var res = CallSoapServiceForSpecificResult(METHOD_GET_FAVOURITES_ALL,
                                                  new object[] { token },
                                                  null,
                                                  null,
                                                  new GetFavouritesAllResultHandler(),
                                                  typeof(SoapResult));
      return (GetFavoritesResult)res.Result;
    }

    public YesNoSoapResult _DeleteFavouriteItems(int[] favouritesIds)
    {
      string token = IsSecureLogin ? null : GetToken();

      return CallSoapServiceForSpecificResult<YesNoSoapResult>(METHOD_DELETE_FAVOURITE_ITEMS,
                                new object[] {
                                      token,
                                      favouritesIds
                                    },
                                null,
                                null,
                                new YesNoResultHandler());
    }

    /// <summary>
    /// Each StorageInfo must have non-null UserStorageProperties, since pinned, hidden, order and
    /// category are read from it; the call returns the reply's yes/no flag.
    /// </summary>
    public bool UpdateUserStorageProperties(List<StorageInfo> storageInfos)
    {
      List<UserStoragePropertiesSet> updates = new List<UserStoragePropertiesSet>();
      storageInfos.ForEach(p =>
      {
        UserStoragePropertiesSet update = new UserStoragePropertiesSet()
        {
          StorageId = p.StorageSpaceId,
          IsShared = p.IsShared,
          IsPinned = p.UserStorageProperties.IsPinned,
          IsHidden = p.UserStorageProperties.IsHidden,
          OrderValue = p.UserStorageProperties.OrderValue,
          CategoryId = p.UserStorageProperties.CategoryId
        };
        updates.Add(update);
      });
      var updateUserStoragePropertiesOptions = new UpdateUserStoragePropertiesOptions()
      {
        Token = IsSecureLogin ? null : GetToken(),
        Updates = updates.ToArray()
      };

      var res = CallSoapServiceForSpecificResult<YesNoSoapResult>(METHOD_UPDATE_USER_STORAGE_PROPERTIES,
                                new object[] { updateUserStoragePropertiesOptions },
                                null,
                                null,
                                new YesNoResultHandler());
      return res.Result;
    }

    /// <summary>
    /// Makes no remote call: it copies the provider id and the URLs already built by GetOAuthConfig
    /// and leaves ClientKey null.
    /// </summary>
    public async Task<OauthLoginInfo> GetOAuthLogin(OAuthProviderInfoEx oauthProviderInfo)
    {
      var res2 = new OauthLoginInfo()
      {
        ProviderId = oauthProviderInfo.ProviderInfo.Id,
        ClientKey = null,
        LoginUrl = oauthProviderInfo.LoginUrl,
        SuccessUrl = oauthProviderInfo.SuccessUrl
      };

      return res2;
    }

    /// <summary>
    /// Each provider's Url is resolved against SoapUrl, so a relative path lands beside the service
    /// file and an absolute one replaces it. SuccessUrl avoids a double slash: a SoapUrl ending
    /// "/ws/" gets "OAuth/Success.ashx", one ending "/ws" gets "/OAuth/Success.ashx". A null
    /// provider list gives a null Result.
    /// </summary>
    public Task<SoapResult<IEnumerable<OAuthProviderInfoEx>>> GetOAuthConfig()
    {
      return Task.Run(() =>
      {
        GetOAuthProvidersSoapResult soapResult = GetOAuthProviders();

        SoapResult<IEnumerable<OAuthProviderInfoEx>> res = new SoapResult<IEnumerable<OAuthProviderInfoEx>>
        {
          ErrorCode = soapResult.ErrorCode,
          ErrorMessage = soapResult.ErrorMessage,
          ErrorDetails = soapResult.ErrorDetails
        };

        res.Result = soapResult.Result?.ToList()?.ConvertAll(p => new OAuthProviderInfoEx(p)
        {
          LoginUrl = new Uri(new Uri(SoapUrl), p.Url).AbsoluteUri,
          SuccessUrl = SoapUrl + (SoapUrl.EndsWith("/") ? SUCCESS_URL.Substring(1) : SUCCESS_URL)
        });

        return res;
      });
    }

    /// <summary>
    /// Every call makes a new RSA pair and overwrites ClientKey and fClientPublicKey, so
    /// CompleteOAuthLogin must follow the latest call. Once the method is found missing, the flag
    /// is set and this and later calls throw NotSupportedException without a request.
    /// </summary>
    public GetOAuthProvidersSoapResult GetOAuthProviders()
    {
      if (!fNoOAuthSupported)
      {
        try
        {
          var tupleKey = RSAHelper.CreateKeyPair();
          string clientKey = tupleKey.Item2;
          ClientKey = tupleKey.Item1;
          fClientPublicKey = clientKey;

          var options = new GetOAuthProvidersOptions()
          {
            Key = clientKey,
            DeviceID = DeviceSerial,
            DeviceType = DeviceType
          };

          return (GetOAuthProvidersSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_OAUTH_PROVIDERS,
                                                        new object[] { options },
                                                        null,
                                                        null,
                                                        new GetOAuthProvidersResultHandler(),
                                                        typeof(GetOAuthProvidersSoapResult));
        }
        catch (SoapHandlerException ex)
        {
          // The flag is set only for a no-method error whose message contains the providers
          // method's identifier; other errors are rethrown.
          fNoOAuthSupported = ex.ErrorCode == EXCEPTION_CODE_NO_METHOD_ERROR &&
                              ex.ErrorMessage != null &&
                              ex.ErrorMessage.Contains("http://tempuri.org/GetOAuthProviders.");
          if (!fNoOAuthSupported)
          {
            throw;
          }
        }
      }

      throw new NotSupportedException();
    }

    /// <summary>
    /// The Base64 value is decrypted with the key pair from the last GetOAuthProviders call to get
    /// the login token, which goes with the public key in the completion options. Unlike
    /// DoLoginInternal, it does not read device status, update DeviceStatusInfo or raise
    /// OnLoginResult.
    /// </summary>
    public void CompleteOAuthLogin(string oAuth)
    {
      string token = RSAHelper.Decrypt(ClientKey, Convert.FromBase64String(oAuth));

      var options = new CompleteOAuthLoginOptions();

      SetLoginOptions(options, fClientPublicKey, token);

      var shareLoginResultHandler = new ShareLoginResultHandler (true, this);
      shareLoginResultHandler.ClientKey = ClientKey;

      var result = CallSoapService(METHOD_COMPLETE_OAUTH_LOGIN,
                                     new object[] { options },
                                     null,
                                     null,
                                     shareLoginResultHandler.HandleResult);

      // Fills token, status and feature flags from the reply, exactly as after a credential login.
      LoginPostProcess(result);
    }

    public Task<YesNoSoapResult> Singout()
    {
      return Task.Run(() => Logout());
    }

    /// <summary>
    /// With no token and no login running on another thread, it reports success at once without a
    /// remote call.
    /// </summary>
    public YesNoSoapResult Logout()
    {
      if (Token.HasValue || IsLoginInProgress)
      {
        string token = IsSecureLogin ? null : GetToken();
        return CallSoapServiceForSpecificResult<YesNoSoapResult>(METHOD_SHARE_LOGOUT,
                                                    new object[] { new ESOptions() { Token = token } },
                                                    null,
                                                    null,
                                                    new YesNoResultHandler());
      }
      else
      {
        return new YesNoSoapResult { ErrorCode = 0, Result = true };
      }
    }

    public Version GetVersion()
    {
      string res = "0.0.0.0";
      CallSoapService(METHOD_GET_VERSION,
                          null,
                          null,
                          null,
                          result =>
                          {
                            string resultStr = (string)result;
                            if (!string.IsNullOrEmpty(resultStr))
                            {
                              res = resultStr;
                            }

                            return null;
                          }
                        );

      WsVersion = Version.TryParse(res, out Version resVer) ? resVer : new Version(0, 0, 0, 0);
      return WsVersion;
    }

    /// <summary>
    /// Maps the one-letter device status to the title used in error messages and DeviceStatusInfo;
    /// null or unknown letters give "Unknown".
    /// </summary>
    private string GetDeviceStatusTitle()
    {
      string res = "Unknown";
      switch (DeviceStatus)
      {
        case "A":
          res = "Active";
          break;
        case "P":
          res = "Pending";
          break;
        case "R":
          res = "Rejected";
          break;
        case "D":
          res = "Deactivated";
          break;
        case "U":
          res = "Unlicensed";
          break;
        case "L":
          res = "Locked";
          break;
        default:
          break;
      }

      return res;
    }

    private DeviceStatus GetDeviceStatusStatus()
    {
      var res = Soap.DeviceStatus.Unknown;
      switch (DeviceStatus)
      {
        case "A":
          res = Soap.DeviceStatus.Active;
          break;
        case "P":
          res = Soap.DeviceStatus.Pending;
          break;
        case "R":
          res = Soap.DeviceStatus.Rejected;
          break;
        case "D":
          res = Soap.DeviceStatus.Deactivated;
          break;
        case "U":
          res = Soap.DeviceStatus.Unlicensed;
          break;
        case "L":
          res = Soap.DeviceStatus.Locked;
          break;
        default:
          break;
      }

      return res;
    }

    /// <summary>
    /// Finds a TLS setting that reaches the server and records it in TlsProtocolUse. Auto tries TLS
    /// 1.2, then TLS 1.0, then all versions. A fixed protocol tries itself, then the other of 1.0
    /// and 1.2, then all versions. Exceptions from the last attempt reach the caller.
    /// </summary>
    public void CheckNetworkConnection()
    {
      try
      {
        Logger.Debug("TlsProtocolConfigured: {0}", TlsProtocolConfigured);
        // Auto is probed first as TLS 1.2 only; when that works, TlsProtocolUse stays Auto.
        CheckNetworkConnectionInternal(TlsProtocolConfigured == TLSProtocolForClientAppsType.Auto ? TLSProtocolForClientAppsType.TLS12 : TlsProtocolConfigured);
        TlsProtocolUse = TlsProtocolConfigured;
      }
      catch (Exception ex)
      {
        // The configured protocol failed; ex is kept so a later TlsProtocolException can wrap it.
        if (TlsProtocolConfigured == TLSProtocolForClientAppsType.Auto)
        {
          try
          {
            Logger.Debug("Try TLSProtocol: {0}", TLSProtocolForClientAppsType.TLS10);
            CheckNetworkConnectionInternal(TLSProtocolForClientAppsType.TLS10);
            TlsProtocolUse = TLSProtocolForClientAppsType.TLS10;
          }
          catch
          {
            if (TlsProtocolConfigured == TLSProtocolForClientAppsType.Auto)
            {
              Logger.Debug("Try TLSProtocol: {0}", TLSProtocolForClientAppsType.Auto);
              // Last resort for Auto: all versions at once. A failure here is thrown to the
              // caller.
              CheckNetworkConnectionInternal(TLSProtocolForClientAppsType.Auto);
              TlsProtocolUse = TLSProtocolForClientAppsType.Auto;
            }
            else
            {
              throw;
            }
          }
        }
        else
        {
          // A fixed protocol falls back to the other one: TLS 1.0 tries 1.2, any other value tries
          // 1.0.
          try
          {
            var tlsProtocol = TlsProtocolConfigured == TLSProtocolForClientAppsType.TLS10 ? TLSProtocolForClientAppsType.TLS12 : TLSProtocolForClientAppsType.TLS10;
            Logger.Debug("Try TLSProtocol: {0}", tlsProtocol);
            CheckNetworkConnectionInternal(tlsProtocol);
            // When the alternate works but no TLS error was thrown within the last day, the time
            // is recorded and a TlsProtocolException is thrown so the user hears once a day;
            // within the day the alternate is used silently.
            if (tlsProtocolErrorThrownLastTime.Add(TLS_CONNECTION_ERROR_INTERVAL) < DateTime.Now)
            {
              tlsProtocolErrorThrownLastTime = DateTime.Now;
              // The probe set the process-wide protocol to the alternate, so it is restored to the
              // protocol in use before throwing; TlsProtocolUse is not changed.
              SetServicePointManagerTlsProtocol(TlsProtocolUse);
              throw new TlsProtocolException(ex.Message, ex);
            }
            else
            {
              TlsProtocolUse = tlsProtocol;
            }
          }
          catch (Exception ex2)
          {
            // The deliberate TLS exception passes through; any other failure of the alternate
            // leads to a last try with all versions.
            if (ex2 is TlsProtocolException)
            {
              throw;
            }

            Logger.Debug("Try TLSProtocol: {0}", TLSProtocolForClientAppsType.Auto);
            CheckNetworkConnectionInternal(TLSProtocolForClientAppsType.Auto);
            TlsProtocolUse = TLSProtocolForClientAppsType.Auto;
          }
        }
      }

      // Once the configured protocol works again, the once-a-day timer is cleared, so the next
      // fallback throws at once.
      if (TlsProtocolUse == TlsProtocolConfigured)
      {
        tlsProtocolErrorThrownLastTime = DateTime.MinValue;
      }
      // Applies the chosen protocol for the whole process and closes pooled connections to SoapUrl
      // so that new requests use it.
      SetServicePointManagerTlsProtocol(TlsProtocolUse, SoapUrl);
    }

    /// <summary>
    /// Throws when the network watcher reports no network, else sets the given protocol and sends a
    /// request to the server root. Any HTTP reply, even an error status, counts as reachable; only
    /// a failure with no reply is rethrown.
    /// </summary>
    private void CheckNetworkConnectionInternal(TLSProtocolForClientAppsType tlsProtocol)
    {
      Logger.LogI($"tlsProtocol - {tlsProtocol}, SoapUrl - {SoapUrl}");

      if (!NetworkWatcher.IsAvailable)
      {
        throw new Exception("Network error.");
      }

      // Must run before the request, because the process-wide protocol and the closed pooled
      // connections decide which TLS version the request uses.
      SetServicePointManagerTlsProtocol(tlsProtocol, SoapUrl);

      var uri = new Uri(SoapUrl);
      var url = uri.ToString();
      var path = uri.PathAndQuery;
      // Removes PathAndQuery from the full URL: a SoapUrl whose path is "/ws/share.asmx" leaves
      // only scheme, host and port, so the probe hits the server root.
      var hostpath = url.Substring(0, url.Length - path.Length);

      var httpReq = (HttpWebRequest)WebRequest.Create(hostpath);
      httpReq.UserAgent = Constants.UserAgent;
      httpReq.Proxy = GetProxy(httpReq.Proxy);
      // Redirects are not followed, so a redirect reply counts as reachable without contacting a
      // second host.
      httpReq.AllowAutoRedirect = false;

      HttpWebResponse response = null;
      try
      {
        response = (HttpWebResponse)httpReq.GetResponse();
        Logger.LogI("Success");
      }
      catch (WebException ex)
      {
        // Only for logging: the status code when the reply is HTTP, "<not null>" for other reply
        // types, "<null>" when there is none.
        var statusStr = ex.Response == null ? "<null>" : ex.Response is HttpWebResponse ? (ex.Response as HttpWebResponse).StatusCode.ToString() : "<not null>";

        Logger.LogI($"WebException (Response - {statusStr}): {ex.GetType().Name}: (HResult - 0x{ex.HResult:X8}) {ex.Message}");
        if (ex.InnerException != null)
        {
          for (System.Exception iex = ex.InnerException; iex != null; iex = iex.InnerException)
          {
            if (iex is SocketException)
            {
              var iex2 = iex as SocketException;
              Logger.LogI($" - InnerException: {iex.GetType()}: (HResult - 0x{iex.HResult:X8}, NativeErrorCode - {iex2.NativeErrorCode}, SocketErrorCode - {iex2.SocketErrorCode}) {iex.Message}");
            }
            else
            {
              Logger.LogI($" - InnerException: {iex.GetType()}: (HResult - 0x{iex.HResult:X8}) {iex.Message}");
            }
          }
        }

        try
        {
          httpReq.Abort();
        }
        catch { }

        // A WebException with a reply means the TLS handshake and HTTP exchange worked, so it is
        // swallowed; without a reply the connection failed and is rethrown.
        if (ex.Response == null)
        {
          throw;
        }
      }
      catch (Exception ex2)
      {
        Logger.LogI($"Exception: {ex2.GetType()}: {ex2.Message}");
        throw;
      }
      finally
      {
        try
        {
          // Closes the response so its connection goes back to the pool; errors while closing are
          // ignored.
          response?.Close();
        }
        catch { }
      }
    }

    /// <summary>
    /// Sets the protocol for the whole process: Auto allows TLS 1.0, 1.1 and 1.2, TLS10 and TLS12
    /// allow one each, and any other value leaves the setting unchanged. With a URL it also closes
    /// that endpoint's default connection group.
    /// </summary>
    public static void SetServicePointManagerTlsProtocol(TLSProtocolForClientAppsType tlsProtocol, string url = null)
    {
      if (tlsProtocol == TLSProtocolForClientAppsType.Auto)
      {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      }
      else if (tlsProtocol == TLSProtocolForClientAppsType.TLS10)
      {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
      }
      else if (tlsProtocol == TLSProtocolForClientAppsType.TLS12)
      {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
      }

      try
      {
        if (url != null)
        {
          var sp = ServicePointManager.FindServicePoint(new Uri(url));
          // Open connections keep the protocol they were made with, so the default group is closed
          // only when connections exist; errors are logged and never thrown.
          if (sp != null && sp.CurrentConnections > 0)
          {
            sp.CloseConnectionGroup("");
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
      }
    }
  }
}
