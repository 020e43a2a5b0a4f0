using GalsaRio.Common;
using GalsaRio.Common.Crypt;
using GalsaRio.Common.Services;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.EsAD;
using DorviVio.Windows.Common.EsAD2;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.EsMobile;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.RequestParameters;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using System.Collections.Concurrent;
using DorviVio.Windows.Common.Interfaces;
using ESFileInfo = DorviVio.Windows.Common.Data.ESFileInfo;
using GetFilesResult = DorviVio.Windows.Common.Data.GetFilesResult;
using ESOptions = DorviVio.Windows.Common.EsStorage.ESOptions;
using CommonStorageOptions = DorviVio.Windows.Common.EsStorage.CommonStorageOptions;
using LoginStorageOptions = DorviVio.Windows.Common.EsStorage.LoginStorageOptions;
using ZipFilesOptions = DorviVio.Windows.Common.EsStorage.ZipFilesOptions;
using RBFileInfo = DorviVio.Windows.Common.Data.RBFileInfo;

namespace DorviVio.Windows.Common.Soap
{
    public partial class StorageSoapHandler : DorviVioSoapHandler, IFileVersionsApi, IApiDrivesProvider, IDriveFilesApi, IRecycleBinApi, IFavoritesApi, ISharedPathApi
    {
        /// <summary>
        /// Error code that ValidateStorageName and DoLoginInternal put into the SoapResult they
        /// pass to ThrowDorviVioError when a storage name is unknown or has no token.
        /// </summary>
        public static readonly int EXCEPTION_CODE_INVALID_STORAGE = -10001;
        /// <summary>
        /// Default text for that error; ValidateStorageName uses it only when the storage has no
        /// LoginErrorMessage of its own. It is read from LocaleStrings once, when the class is
        /// first used.
        /// </summary>
        public static readonly string EXCEPTION_MESSAGE_INVALID_STORAGE = LocaleStrings.Instance.LoginStatusNoPermissions;

        /// <summary>
        /// Method that logs in to an upload request rather than a storage; LoginEx calls it and
        /// stores the returned token in fUploadRequests.
        /// </summary>
        private static readonly string METHOD_LOGIN_EX = "LoginEx";

        /// <summary>
        /// Legacy listing methods on the mobile proxy, tried newest first (3, then 2, then the
        /// plain one) once Storage.GetFiles has been found missing; reflection checks the proxy
        /// type for each name before it is called.
        /// </summary>
        private static readonly string METHOD_GET_FILES = "GetFiles";
        private static readonly string METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC = "GetFileChangesInLastXSec";

        private static readonly string METHOD_GET_FILES_2 = "GetFiles2";
        private static readonly string METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_2 = "GetFileChangesInLastXSec2";

        private static readonly string METHOD_GET_FILES_3 = "GetFiles3";
        private static readonly string METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_3 = "GetFileChangesInLastXSec3";

        /// <summary>
        /// ValidateName is what ValidatePath calls for each path argument; ValidateName2 is the one
        /// mobile method whose non-zero ResultCode CheckDorviVioResultSuccess does not turn into a
        /// failure string.
        /// </summary>
        private static readonly string METHOD_VALIDATE_NAME = "ValidateName";
        public static readonly string METHOD_VALIDATE_NAME_2 = "ValidateName2";

        /// <summary>
        /// Legacy copy and move methods; CopyFile is only used after Storage.CopyFile is found
        /// missing, while CopyFiles and MoveFiles are always called by name.
        /// </summary>
        private static readonly string METHOD_COPY_FILE = "CopyFile";
        private static readonly string METHOD_COPY_FILES = "CopyFiles";
        private static readonly string METHOD_MOVE_FILES = "MoveFiles";

        /// <summary>
        /// GetFileInfo3 and GetFileInfo are the fallbacks GetFileInfoInternal tries when
        /// Storage.GetFileInfo is missing.
        /// </summary>
        private static readonly string METHOD_GET_FILE_INFO = "GetFileInfo";
        private static readonly string METHOD_GET_FILE_INFO_3 = "GetFileInfo3";
        private static readonly string METHOD_GET_FILE_HASH = "GetFileHash";
        
        /// <summary>
        /// Legacy partial-upload and version methods sent through CallSoapServiceStorageMethod,
        /// which passes the token and the full path as the first two arguments.
        /// </summary>
        private static readonly string METHOD_CANCEL_PARTIAL_UPLOAD = "CancelPartialUpload";
        private static readonly string METHOD_FINISH_PARTIAL_UPLOAD = "FinishPartialUpload";
        private static readonly string METHOD_GET_VERSIONS = "GetVersions";
        private static readonly string METHOD_SWITCH_TO_VERSION = "SwitchToVersion";

        //Storage methods names
        private static readonly string METHOD_STORAGE_LOGIN = "Storage.Login";
        /// <summary>
        /// Names with the "Storage." prefix match the prefix that Init registers for the
        /// storage.asmx client; each is paired with its own result handler at the call site.
        /// </summary>
        private static readonly string METHOD_STORAGE_GET_FILE_INFO = "Storage.GetFileInfo";
        private static readonly string METHOD_STORAGE_CREATE_FOLDER = "Storage.CreateFolder";
        private static readonly string METHOD_STORAGE_GET_FILES = "Storage.GetFiles";
        private static readonly string METHOD_STORAGE_FINISH_PARTIAL_UPLOAD = "Storage.FinishPartialUpload";
        private static readonly string METHOD_STORAGE_CHECK_IN = "Storage.CheckInFile";
        private static readonly string METHOD_STORAGE_CHECK_OUT = "Storage.CheckOutFile";
        private static readonly string METHOD_STORAGE_UNDO_CHECK_OUT = "Storage.UndoCheckOutFile";
        private static readonly string METHOD_STORAGE_COPY_FILE = "Storage.CopyFile";
        private static readonly string METHOD_STORAGE_COPY_MOVE_FILES = "Storage.CopyMoveFiles";
        private static readonly string METHOD_STORAGE_COPY_MOVE_FILES_TO_STORAGE = "Storage.CopyMoveFilesToStorage";
        private static readonly string METHOD_STORAGE_GET_THUMBNAIL_INFO = "Storage.GetThumbnailInfo";
        private static readonly string METHOD_STORAGE_SEARCH_IN_STORAGE = "Storage.SearchInStorage";
        private static readonly string METHOD_STORAGE_GET_RECYCLEBIN_ITEMS = "Storage.GetRecycleBinItems";
        private static readonly string METHOD_STORAGE_DELETE_FOLDER = "Storage.DeleteFolder";
        private static readonly string METHOD_STORAGE_DELETE_FILE = "Storage.DeleteFile";
        private static readonly string METHOD_STORAGE_MOVE_FILE = "Storage.MoveFile";
        private static readonly string METHOD_STORAGE_ZIP_FILES = "Storage.ZipFiles";
        private static readonly string METHOD_STORAGE_GET_DRIVE_INFO = "Storage.GetDriveInfo";
        private static readonly string METHOD_STORAGE_CREATE_SHARED_PATH = "Storage.CreateSharedPath";
        private static readonly string METHOD_STORAGE_RESTORE_RECYCLE_BIN_ITEMS = "Storage.RestoreRecycleBinItems";
        private static readonly string METHOD_STORAGE_REMOVE_RECYCLE_BIN_ITEMS = "Storage.RemoveRecycleBinItems";
        private static readonly string METHOD_STORAGE_GET_FOLDER_SIZE = "Storage.GetFolderSize";
        private static readonly string METHOD_STORAGE_GET_PARTIAL_UPLOAD_LIST = "Storage.GetPartialUploadList";
        private static readonly string METHOD_STORAGE_CANCEL_PARTIAL_UPLOAD = "Storage.CancelPartialUpload";

        /// <summary>
        /// Newer storage methods that take a single options object;
        /// CallSoapServiceForSpecificResult fills the token into that object when it is an
        /// ESOptions.
        /// </summary>
        private static readonly string METHOD_STORAGE_TAG_DOCUMENTS = "Storage.TagDocuments";
        private static readonly string METHOD_STORAGE_ADD_FAVOURITE_ITEMS = "Storage.AddFavoriteItems";
        private static readonly string METHOD_STORAGE_GET_DOCUMENTS_POLICY = "Storage.GetDocumentsPolicy";
        private static readonly string METHOD_STORAGE_CREATE_DOCUMENT = "Storage.CreateDocument";
        private static readonly string METHOD_STORAGE_COPY_ITEMS_FROM_SHARED = "Storage.CopyItemsFromShared";


        /// <summary>
        /// Format string for thumbnail requests: {0} is the storage token and {1} the URL-encoded
        /// relative path. Init appends it to the service base address to build
        /// ThumbnailsHandlerUrl.
        /// </summary>
        private const string URL_HANDLER_THUMBNAILS = "GetThumbnail.ashx?Token={0}&Path={1}";
        /// <summary>
        /// Login method names; the constructor marks each of these as IsAuth, which changes how
        /// CheckDorviVioResultSuccess reads their results.
        /// </summary>
        private const string METHOD_AD_LOGIN_MOBILE = "AD.LoginMobile";
        private const string METHOD_AD2_LOGIN_STORAGE = "AD2.LoginStorage";
        private const string METHOD_LOGIN = "Login";
        private const string METHOD_LOGIN_2 = "Login2";
        /// <summary>
        /// GetPermissions and GetSystemConfig go through the mobile proxy; GetPermissions uses the
        /// token-then-path argument order of CallSoapServiceStorageMethod.
        /// </summary>
        private const string METHOD_GET_PERMISSIONS = "GetPermissions";
        private const string METHOD_GET_SYSTEM_CONFIG = "GetSystemConfig";
        /// <summary>
        /// Copied into AdSoapHandler.UseLogin2 before an SSO login, and picks Login2 over Login
        /// when Storage.Login is missing.
        /// </summary>
        public bool UseLogin2 { get; set; }
        /// <summary>
        /// Secure login is taken from the share handler; with no share handler it is false, so
        /// tokens are then sent as plain parameters instead of being left null.
        /// </summary>
        public override bool IsSecureLogin => ShareSoapHandler?.IsSecureLogin ?? false;

        /// <summary>
        /// Set by Init to the base address plus URL_HANDLER_THUMBNAILS, so it is null until Init
        /// runs and GetThumbnailUrl must not be called before then.
        /// </summary>
        public string ThumbnailsHandlerUrl { get; private set; }

        /// <summary>
        /// Builds a thumbnail address by filling the template. Example: a base ending "svc/" and
        /// relPath "a/b.txt" give "svc/GetThumbnail.ashx?Token=&lt;storage
        /// token&gt;&amp;Path=a%2fb.txt". Under secure login the token slot is left empty.
        /// </summary>
        public string GetThumbnailUrl(string relPath, string storageName)
        {
            // GetToken reads the stored token without logging in, so an unlogged storage gives an
            // empty token here.
            string token = IsSecureLogin ? "" : GetToken(storageName);
            return string.Format(ThumbnailsHandlerUrl, token, HttpUtility.UrlEncode(relPath));
        }

        
        /// <summary>
        /// Raised at the end of DoLoginInternal with the StorageInfo just tried, whether the login
        /// succeeded or not, as long as no error was thrown before that point.
        /// </summary>
        public event Action<StorageInfo> OnStorageLoginResult;

        /// <summary>
        /// The share-level handler that supplies the share token, credentials, server key and
        /// secure-login state that every storage login and auth header depends on.
        /// </summary>
        public ShareSoapHandler ShareSoapHandler
        {
            get { return fShareSoapHandler; }
            set
            {
                fShareSoapHandler = value;
                // Each non-null assignment subscribes to TokenChanged, so a new share token clears
                // all storage tokens and the next use of each storage logs in again.
                if(fShareSoapHandler != null)
                {
                    fShareSoapHandler.TokenChanged += ShareSoapHandler_TokenChanged;
                }
            }
        }

        private void ShareSoapHandler_TokenChanged()
        {
            ResetTokenForAllStorages();
        }

        /// <summary>
        /// Storages keyed by name; each StorageInfo holds the storage token, login status and block
        /// flag. Filled by AddStorage and emptied by Init and RemoveAllStorages.
        /// </summary>
        private readonly Dictionary<string, StorageInfo> fTokens = new Dictionary<string, StorageInfo>();
        /// <summary>
        /// Upload request id mapped to the token LoginEx returned for it. GetToken and GetAuthData
        /// fall back to this map when a name is not a storage.
        /// </summary>
        private readonly Dictionary<string, string> fUploadRequests = new Dictionary<string, string>();
        /// <summary>
        /// Action names for which CallSoapService first runs ValidatePath over the string
        /// arguments.
        /// </summary>
        private readonly List<string> fValidateNameMethods = new List<string>();
        /// <summary>
        /// Fallback flags: each is set to true once the server shows it lacks the newer method, so
        /// later calls go straight to the older one. Init sets several of them back to false for a
        /// new server.
        /// </summary>
        private bool fNoStorageLogin = false;
        private bool fNoGetFiles3 = false;
        private bool fNoGetFiles2 = false;
        private bool fNoGetFileChangeInLastXSec = false;
        private bool fNoGetFileChangeInLastXSec2 = false;
        private bool fNoGetFileChangeInLastXSec3 = false;
        private bool fNoGetFileInfo3 = false;
        private bool fNoStorageGetFileInfo = false;
        private bool fNoValidateName2 = false;
        private bool fNoStorageGetFiles = false;
        private bool fNoStorageFinishPartialUpload = false;
        private bool fNoStorageCopyFile = false;
        /// <summary>
        /// Request timeout value handed to GetFilesRequestParameters for listing, change, search,
        /// recycle-bin and remove-all calls.
        /// </summary>
        private int fGetFilesTimeout = 600000;
        /// <summary>
        /// One lock object per storage name, returned by GetLoginLockObject. The dictionary itself
        /// is the lock that guards adding and removing entries.
        /// </summary>
        private Dictionary<string, object> oLoginLocks = new Dictionary<string, object>();
        private ShareSoapHandler fShareSoapHandler;

        /// <summary>
        /// Mobile proxy instance obtained from the base class under the Login method name, with no
        /// storage.
        /// </summary>
        public DorviVioMobile SoapClient => (DorviVioMobile)GetSoapClient(METHOD_LOGIN, null, null);

        /// <summary>
        /// The first StorageSoapHandler constructed becomes Instance; later instances leave it
        /// unchanged.
        /// </summary>
        public static StorageSoapHandler Instance { get; private set; }

        /// <summary>
        /// Marks every login method as IsAuth so CheckDorviVioResultSuccess applies its login rules
        /// to them instead of the ResultCode check.
        /// </summary>
        public StorageSoapHandler(NetworkStatusService networkStatusService) : base(networkStatusService)
        {
            fMethodSettings.Add(METHOD_LOGIN, new SoapMethodInfo { IsAuth = true });
            fMethodSettings.Add(METHOD_LOGIN_2, new SoapMethodInfo { IsAuth = true });
            fMethodSettings.Add(METHOD_STORAGE_LOGIN, new SoapMethodInfo { IsAuth = true });
            fMethodSettings.Add(METHOD_LOGIN_EX, new SoapMethodInfo { IsAuth = true });
            fMethodSettings.Add(METHOD_AD_LOGIN_MOBILE, new SoapMethodInfo { IsAuth = true });
            fMethodSettings.Add(METHOD_AD2_LOGIN_STORAGE, new SoapMethodInfo { IsAuth = true });
            UseLogin2 = false;

            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Registers or replaces a storage under its Name; a storage with the same name is removed
        /// first so Add cannot throw on a duplicate key. The lock object for the name is created at
        /// once.
        /// </summary>
        public void AddStorage(StorageInfo storageInfo)
        {
            // A null storage is rejected with ArgumentException before any lookup.
            if (storageInfo == null)
            {
                throw new ArgumentException("storageInfo");
            }

            if (fTokens.ContainsKey(storageInfo.Name))
            {
                fTokens.Remove(storageInfo.Name);
            }

            fTokens.Add(storageInfo.Name, storageInfo);
            GetLoginLockObject(storageInfo.Name);
        }

        /// <summary>
        /// Removes the storage and its lock object; an unknown name is ignored by both
        /// dictionaries.
        /// </summary>
        public void RemoveStorage(string storageName)
        {
            fTokens.Remove(storageName);
            RemoveLoginLockObject(storageName);
        }

        public void RemoveAllStorages()
        {
            fTokens.Clear();
            RemoveAllLoginLockObjects();
        }

        /// <summary>
        /// Returns the storage's DriveId as text, or throws ArgumentException when no storage has
        /// that name. No login is done.
        /// </summary>
        public string GetDriveId(string driveName)
        {
            if (fTokens.ContainsKey(driveName))
            {
                return fTokens[driveName].DriveId.ToString();
            }

            throw new ArgumentException("driveName");
        }

        /// <summary>
        /// Drops the cached upload-request token so the next GetTokenForUploadRequest calls LoginEx
        /// again.
        /// </summary>
        public void ResetTokenForUploadRequest(string uploadRequestId)
        {
            this.LogI("Token Cleared - UPLOAD REQUEST '{0}'.", uploadRequestId);
            fUploadRequests.Remove(uploadRequestId);
        }

        public void ResetTokenForAllUploadRequests()
        {
            this.LogI("Token Cleared - ALL UPLOAD REQUESTS.");
            fUploadRequests.Clear();
        }

        /// <summary>
        /// Clears only the tokens and keeps the storages, so each storage logs in again on its next
        /// GetStorageInfo call. ShareSoapHandler_TokenChanged calls this.
        /// </summary>
        public void ResetTokenForAllStorages()
        {
            this.LogI("Token Cleared - ALL STORAGES.");
            foreach (KeyValuePair<string, StorageInfo> storageInfoPair in fTokens)
            {
                storageInfoPair.Value.Token = null;
            }
        }

        /// <summary>
        /// Clears one storage token without logging in (skipLogin is true); Login calls this before
        /// every attempt so a failed attempt leaves no token behind.
        /// </summary>
        public void ResetTokenForStorage(string storageName)
        {
            this.LogI("Token Cleared - STORAGE '{0}'.", storageName);
            StorageInfo storInfo = GetStorageInfo(storageName, true);
            if (storInfo != null)
            {
                storInfo.Token = null;
            }
        }

        /// <summary>
        /// Looks the storage up with login allowed, so a storage without a token logs in first.
        /// Token is a nullable Guid, so a failed login gives an empty string rather than an
        /// exception; an unknown name gives null.
        /// </summary>
        public string GetTokenForStorage(string storageName)
        {
            StorageInfo storInfo = GetStorageInfo(storageName);
            if (storInfo == null)
            {
                return null;
            }
            return storInfo.Token.ToString();
        }

        /// <summary>
        /// True only when the storage exists and, after the login that GetStorageInfo may run,
        /// holds a Guid token; a null token fails the pattern test.
        /// </summary>
        public bool IsStorageAccessible(string storageName)
        {
            bool ret = false;

            StorageInfo storInfo = GetStorageInfo(storageName);
            if (storInfo == null)
            {
                return false;
            }

            ret = storInfo.Token is Guid;
            return ret;
        }

        /// <summary>
        /// Lazily logs in to an upload request: when no token is cached, it uses the current share
        /// token to call LoginEx, which caches the token on success. Returns null when there is no
        /// share handler, no share token, or LoginEx did not succeed.
        /// </summary>
        public string GetTokenForUploadRequest(string uploadRequestId)
        {
            if (!fUploadRequests.ContainsKey(uploadRequestId))
            {
                if (ShareSoapHandler == null) { return null; }

                string token = ShareSoapHandler.GetToken();
                if (string.IsNullOrEmpty(token)) { return null; }

                LoginEx(token, uploadRequestId);
            }

            // Checked again because LoginEx only stores a token when the server reports success.
            if (!fUploadRequests.ContainsKey(uploadRequestId)) { return null; }

            return fUploadRequests[uploadRequestId];
        }

        /// <summary>
        /// Sets the handler up for a (new) server base address. Storages are forgotten, so
        /// AddStorage must be called again after this.
        /// </summary>
        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);

            // These fallback flags return to false so the newest methods are tried again on the
            // new server.
            fNoGetFiles2 = false;
            fNoGetFiles3 = false;
            fNoGetFileChangeInLastXSec = false;
            fNoGetFileChangeInLastXSec2 = false;
            fNoGetFileChangeInLastXSec3 = false;
            fNoStorageGetFiles = false;
            fNoGetFileInfo3 = false;
            fNoValidateName2 = false;
            fNoStorageGetFiles = false;
            fNoStorageFinishPartialUpload = false;

            // Storage tokens from the previous server are dropped together with the storages.
            fTokens.Clear();
            fSoapClientsByPrefix.Clear();
            // Method names that start with "Storage" use the storage.asmx client, and names that
            // start with "AD2" use ad.asmx; other names use fSoapClient.
            fSoapClientsByPrefix.Add("Storage", new SoapClientInfo
            {
                Path = "storage.asmx",
                SoapClientType = typeof(DorviVio.Windows.Common.EsStorage.Storage)
            });
            fSoapClientsByPrefix.Add("AD2", new SoapClientInfo
            {
                Path = "ad.asmx",
                SoapClientType = typeof(DorviVio.Windows.Common.EsAD2.AD)
            });
            // fSoapClient is also the type that the GetFiles, GetFileChangesInLastXSec and
            // GetFileInfo fallbacks inspect with reflection.
            fSoapClient = new SoapClientInfo
            {
                Path = "dorviviomobile.asmx",
                SoapClientType = typeof(DorviVio.Windows.Common.EsMobile.DorviVioMobile)
            };

            // The base address gets a trailing slash if it lacks one before the thumbnail template
            // is appended. Example: "svc" becomes "svc/GetThumbnail.ashx?Token={0}&Path={1}".
            this.ThumbnailsHandlerUrl = soapUrlBase;
            if (!this.ThumbnailsHandlerUrl.EndsWith("/"))
            {
                this.ThumbnailsHandlerUrl += "/";
            }
            this.ThumbnailsHandlerUrl += URL_HANDLER_THUMBNAILS;
        }

        /// <summary>
        /// Lookup that logs the storage in when it has no token.
        /// </summary>
        private StorageInfo GetStorageInfo(string storageName)
        {
            return GetStorageInfo(storageName, false);
        }

        /// <summary>
        /// Finds the first registered storage whose Url is a prefix of the given address. When none
        /// matches, FirstOrDefault returns a default pair whose Value is null, so null comes back.
        /// If several Urls match, dictionary enumeration order decides.
        /// </summary>
        private StorageInfo GetStorageInfoByUrl(string url)
        {
            StorageInfo ret = null;

            var fKvp = fTokens.Where(t => url.StartsWith(t.Value.Url)).FirstOrDefault();
            if(fKvp is KeyValuePair<string, StorageInfo> kvp)
            {
                ret = kvp.Value;
            }

            return ret;
        }

        /// <summary>
        /// Relogin for Storage.CopyMoveFilesToStorage: the call is sent under the destination
        /// storage, but its options carry the source storage token, so the source storage is found
        /// from SourcePath and logged in again, and the new token is written into SourcePathToken.
        /// If no source storage matches, DoLogin() is used with no storage.
        /// </summary>
        protected override bool DoRelogin(string actionName, object[] paramValues, object extraValue)
        {
            if (METHOD_STORAGE_COPY_MOVE_FILES_TO_STORAGE.Equals(actionName))
            {
                StorageInfo storInfo = null;
                var options = paramValues.Where(p => p is CopyMoveFilesToStorageOptions).FirstOrDefault() as CopyMoveFilesToStorageOptions;
                if(options != null)
                {
                    storInfo = GetStorageInfoByUrl(options.SourcePath);
                }

                bool result = false;

                if (storInfo != null)
                {
                    result = DoLogin(storInfo.Name);
                    if (result)
                    {
                        options.SourcePathToken = GetToken(storInfo.Name);
                    }
                }
                else
                {
                    result = DoLogin();
                }

                return result;
            }

            // All other actions use the base relogin.
            return base.DoRelogin(actionName, paramValues, extraValue);
        }

        /// <summary>
        /// Returns the registered storage or null for an empty or unknown name. When skipLogin is
        /// false and the storage has no token, DoLogin runs first; the StorageInfo is returned
        /// whether or not that login worked, so callers still check Token.
        /// </summary>
        private StorageInfo GetStorageInfo(string storageName, bool skipLogin)
        {
            if (string.IsNullOrEmpty(storageName)) { return null; }

            if (!fTokens.ContainsKey(storageName))
            {
                return null;
            }

            StorageInfo storInfo = fTokens[storageName];
            if (storInfo == null)
            {
                return null;
            }

            if (storInfo.Token == null && !skipLogin)
            {
                DoLogin(storageName);
            }

            return storInfo;
        }

        /// <summary>
        /// Finds a storage by DriveId. new Guid throws FormatException for a malformed id, and an
        /// id that matches no storage throws ArgumentException. The values are copied to a list
        /// before Find.
        /// </summary>
        public StorageInfo GetDriveById(string driveId)
        {
            Guid dId = new Guid(driveId);
            StorageInfo driveInfo = fTokens.Values.ToList().Find(d => d.DriveId == dId);
            if (driveInfo != null) { return driveInfo; }

            throw new ArgumentException("DriveId not exist - " + driveId + " !", "driveId");
        }

        /// <summary>
        /// Returns a clone of the storage with Credentials set to null, so callers can read
        /// settings without holding the stored credentials. No login is done, and null comes back
        /// for an unknown name.
        /// </summary>
        public StorageInfo GetStorageSettings(string storageName)
        {
            StorageInfo storInfo = GetStorageInfo(storageName, true);
            StorageInfo ist = null;
            if (storInfo != null)
            {
                ist = (StorageInfo)storInfo.Clone();
                ist.Credentials = null;
            }

            return ist;
        }

        /// <summary>
        /// Resolves the storage (logging in if needed) and expands the path; a null storage leaves
        /// the path unchanged.
        /// </summary>
        public string GetStoragePath(string relPath, string storName)
        {
            var storInfo = GetStorageInfo(storName);
            return GetStoragePath(relPath, storInfo);
        }

        /// <summary>
        /// Turns a storage-relative path into a full path under storInfo.Url, converting separators
        /// to the storage's own. Example with Url "root" and separator "/": baseUrl becomes
        /// "root/", relPath "a\b.txt" becomes "a/b.txt", and Path.Combine gives "root/a/b.txt". A
        /// path that already starts with baseUrl (case-insensitive) is returned as is.
        /// </summary>
        public static string GetStoragePath(string relPath, StorageInfo storInfo)
        {
            var ret = relPath;
            if (storInfo != null)
            {
                var baseUrl = storInfo.Url;
                if (!baseUrl.EndsWith(storInfo.PathSeparator)) { baseUrl += storInfo.PathSeparator; }
                // The storage root given without its trailing separator is made to match baseUrl:
                // relPath "root" becomes "root/", which then starts with baseUrl and is returned
                // unchanged.
                if (baseUrl.Equals(ret + storInfo.PathSeparator, StringComparison.CurrentCultureIgnoreCase)) { ret += storInfo.PathSeparator; }

                if (!ret.StartsWith(baseUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (storInfo.PathSeparator == "/") { ret = relPath.Replace('\\', '/'); }
                    else if (storInfo.PathSeparator == "\\") { ret = relPath.Replace('/', '\\'); }
                    // A null relPath is combined as an empty string, giving just baseUrl.
                    ret = Path.Combine(baseUrl, ret ?? "");
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the per-storage lock object used around logins, creating it on first request. A
        /// null extraValue maps to the key "", so all storage-less logins share one lock.
        /// </summary>
        protected override object GetLoginLockObject(object extraValue)
        {
            lock (oLoginLocks)
            {
                var storageName = (extraValue != null ? extraValue.ToString() : null) + "";
                if (!oLoginLocks.ContainsKey(storageName)) { oLoginLocks[storageName] = new object(); }
                return oLoginLocks[storageName];
            }
        }

        private void RemoveLoginLockObject(string storageName)
        {
            lock (oLoginLocks)
            {
                oLoginLocks.Remove(storageName);
            }
        }

        private void RemoveAllLoginLockObjects()
        {
            lock (oLoginLocks)
            {
                oLoginLocks.Clear();
            }
        }

        /// <summary>
        /// Base hook for whether a login is in effect: looks the storage up (logging in if it has
        /// no token) and reports success.
        /// </summary>
        protected override bool GetLoginStatus(object extraValue)
        {
            var storageName = (extraValue != null ? extraValue.ToString() : null) + "";
            var storInfo = GetStorageInfo(storageName);
            return GetLoginStatus(storInfo);
        }

        /// <summary>
        /// A login counts only when the storage exists, its LoginStatus is Success and it holds a
        /// token.
        /// </summary>
        private bool GetLoginStatus(StorageInfo storageInfo)
        {
            return storageInfo != null && storageInfo.LoginStatus == StorageLoginStatus.Success && storageInfo.Token != null;
        }

        /// <summary>
        /// Returns the storage token as text without logging in. For names that are not storages,
        /// the cached upload-request token is returned, or null when none exists. A storage with a
        /// null token gives an empty string.
        /// </summary>
        protected override string GetToken(object extraValue)
        {
            var storInfo = GetStorageInfo((string)extraValue, true);
            if (storInfo == null)
            {
                if (!fUploadRequests.ContainsKey((extraValue != null ? extraValue.ToString() : null) + ""))
                {
                    return null;
                }

                return fUploadRequests[(extraValue != null ? extraValue.ToString() : null) + ""];
            }

            return storInfo.Token.ToString();
        }

        /// <summary>
        /// Builds the SOAP auth data used only under secure login; otherwise null is returned. The
        /// token comes from the storage, then from an upload request (which may run LoginEx), then
        /// from the share token; the secret token, server key and next track id always come from
        /// the share handler.
        /// </summary>
        public override SoapClientAuthData GetAuthData(object extraValue)
        {
            if (ShareSoapHandler?.IsSecureLogin == true)
            {
                string token = null;
                if (extraValue != null)
                {
                    StorageInfo storInfo = GetStorageInfo((string)extraValue, true);
                    if (storInfo != null && storInfo.Token != null)
                    {
                        token = storInfo.Token.ToString();
                    }
                    else if (storInfo == null)
                    {
                        token = GetTokenForUploadRequest((string)extraValue);
                    }

                }

                if (string.IsNullOrEmpty(token))
                {
                    token = ShareSoapHandler.Token?.ToString();
                }

                return new SoapClientAuthData
                {
                    Token = token,
                    SecretToken = ShareSoapHandler.SecretToken?.ToString(),
                    ServerKey = ShareSoapHandler.ServerKey,
                    TrackId = ShareSoapHandler.NextTrackId
                };
            }

            return null;
        }

        /// <summary>
        /// Before the base call, methods listed in fValidateNameMethods have their path arguments
        /// checked by ValidatePath; a failing check is returned as the result and the real call is
        /// not made.
        /// </summary>
        protected override SoapResult CallSoapService(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
        {
            if (fValidateNameMethods.Contains(actionName))
            {
                StorageInfo storInfo = GetStorageInfo((string)extraValue, true);
                var result = ValidatePath(paramValues, extraValue, out Guid? oldToken, storInfo);
                if (result != null) { return result; }
                // If the storage token changed during validation, the old token value in the
                // arguments is replaced: an ESOptions gets the new token, and any argument whose
                // text equals the old token is swapped for the new one.
                if(storInfo != null && storInfo.Token != oldToken)
                {
                    for (int i = 0; i < paramValues.Length; i++)
                    {
                        if (paramValues[i] is ESOptions esOptions)
                        {
                            esOptions.Token = storInfo.Token.ToString();
                        }
                        else if ((paramValues[i] + "").Equals(oldToken.ToString()))
                        {
                            paramValues[i] = storInfo.Token.ToString();
                        }
                    }
                }
            }

            // The first ESOptions argument, if any, gets NewErrorCodes set to true before every
            // call that passes through here.
            var options = (paramValues != null ? paramValues.FirstOrDefault(p => p is ESOptions) : null) as ESOptions;
            if (options != null)
            {
                options.NewErrorCodes = true;
            }

            return base.CallSoapService(actionName, paramValues, extraValue, requestParams, resultHandler, subcallNo);
        }

        /// <summary>
        /// Calls ValidateName for the file name of each string argument other than the token
        /// itself, and returns the first result with a non-zero error code, or null when all pass.
        /// The handler maps any returned value to ErrorCode 0, so only a non-zero code produced
        /// outside that handler stops the loop.
        /// </summary>
        private SoapResult ValidatePath(object[] paramValues, object extraValue, out Guid? oldToken, StorageInfo storInfo = null)
        {
            SoapResult sr = null;
            oldToken = storInfo?.Token;

            if (paramValues.Length > 0)
            {
                oldToken = storInfo?.Token;
                for (int i = 0; i < paramValues.Length; i++)
                {
                    if (paramValues[i] is string relPath)
                    {
                        // The token argument is a string too, so it is skipped by comparing it
                        // with the token text; a null token gives an empty text here.
                        if (!oldToken.ToString().Equals(relPath))
                        {
                            SoapResult vSoapRes = base.CallSoapService(METHOD_VALIDATE_NAME, new object[] { oldToken.ToString(), Path.GetFileName(relPath) }, extraValue, null, (result) => new SoapResult { ErrorCode = 0 });
                            if (vSoapRes != null && vSoapRes.ErrorCode != 0)
                            {
                                sr = vSoapRes;
                                break;
                            }
                        }
                    }
                }
            }

            return sr;
        }

        /// <summary>
        /// Passes straight through to the base result processing.
        /// </summary>
        protected override SoapResult ProcessResult(string actionName, object[] paramValues, object extraValue, object resultValue, ISoapRequestParameters requestParams, SoapResultHandlerDelegate resultHandler, int subcallNo)
        {
            return base.ProcessResult(actionName, paramValues, extraValue, resultValue, requestParams, resultHandler, subcallNo);
        }

        /// <summary>
        /// Turns a result into an error string, or passes it on to the base check. For non-login
        /// methods, an EsStorage or EsMobile ESResult with a non-zero ResultCode becomes
        /// "code;message;details", for example "5;Not found;" when the details are empty. EsMobile
        /// results of ValidateName2 are excepted.
        /// </summary>
        protected override string CheckDorviVioResultSuccess(string actionName, object extraValue, object resultValue)
        {
            if (!fMethodSettings.ContainsKey(actionName) || !fMethodSettings[actionName].IsAuth)
            {
                var resStor = resultValue as DorviVio.Windows.Common.EsStorage.ESResult;
                var resMobile = resultValue as DorviVio.Windows.Common.EsMobile.ESResult;
                if (resStor != null && resStor.ResultCode != 0)
                {
                    var esr = resStor;
                    string result = String.Join(";", esr.ResultCode.ToString(), esr.ErrorMessage, esr.ErrorDetails);
                    return result;
                }
                else if (resMobile != null && resMobile.ResultCode != 0 && actionName != METHOD_VALIDATE_NAME_2)
                {
                    var esr = resMobile;
                    string result = String.Join(";", esr.ResultCode.ToString(), esr.ErrorMessage, esr.ErrorDetails);
                    return result;
                }
            }
            else
            {
                // For login methods, a result text of the form "-100;...;Invalid username or
                // password!" on an alternate-auth storage blocks further logins to that storage
                // and clears its token before the text is returned as the error.
                string resValStr = (resultValue != null ? resultValue.ToString() : null) + "";
                bool invalidUserNameOrPassword = resValStr.StartsWith("-100;") && resValStr.EndsWith(";Invalid username or password!");
                if (invalidUserNameOrPassword && ShareSoapHandler != null)
                {
                    this.LogI("Username or password isInvalid - " + (resultValue != null ? resultValue.ToString() : null));

                    StorageInfo storInfo = GetStorageInfo((string)extraValue, true);
                    if (storInfo != null && storInfo.IsAlterAuth)
                    {
                        var oldBlockLogin = storInfo.BlockLogin;
                        storInfo.BlockLogin = true;
                        // Logged only on the change from unblocked to blocked, so repeated
                        // failures do not repeat the message.
                        if (!oldBlockLogin && storInfo.BlockLogin)
                        {
                            this.LogI("+++++ Storage {0} login is BLOCKED!", storInfo.Name);
                        }
                        ResetTokenForStorage(storInfo.Name);
                        return resValStr;
                    }
                }
            }

            return base.CheckDorviVioResultSuccess(actionName, extraValue, resultValue);
        }

        /// <summary>
        /// Logs in one storage, or one upload request when the name is not a registered storage. A
        /// share token is needed first; the storage login then runs with either the storage's own
        /// credentials (alternate auth) or the share's last credentials. Returns true when the
        /// storage ends up logged in, or when the upload-request login returned 0.
        /// </summary>
        protected override bool DoLoginInternal(NetworkCredential credentials, object extraValue)
        {
            string storageName = (extraValue != null ? extraValue.ToString() : null) + "";
            StorageInfo storInfo = GetStorageInfo(storageName, true);
            var isUploadRequest = false;
            // For a name that is not a storage, the value cached in fUploadRequests is parsed as a
            // Guid token for a temporary StorageInfo; with no cached value the invalid-storage
            // error is thrown, and the code after it relies on that throw.
            if (storInfo == null)
            {
                string uploadRequestId = fUploadRequests.ContainsKey(storageName) ? fUploadRequests[storageName] : null;
                if (string.IsNullOrEmpty(uploadRequestId))
                {
                    ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = EXCEPTION_CODE_INVALID_STORAGE, ErrorMessage = EXCEPTION_MESSAGE_INVALID_STORAGE });
                }
                else
                {
                    storInfo = new StorageInfo { Name = storageName, Url = "", Token = Guid.Parse(uploadRequestId) };
                    isUploadRequest = true;
                }
            }

            // A blocked storage is refused before any server call; BlockLogin is cleared only by a
            // later successful login below.
            if (storInfo.BlockLogin)
            {
                ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = (int)ErrorCodes.StorageLoginIsBlocked, ErrorMessage = string.Format(LocaleStrings.Instance.LoginStorageBlocked, storInfo.Name) });
            }

            if (ShareSoapHandler == null)
            {
                ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = (int)ErrorCodes.ShareSoapHandlerNotSet, ErrorMessage = "ShareSoapHandler property not set!" });
            }

            // The current share token is used if present; otherwise one share login is tried.
            string token = ShareSoapHandler.Token?.ToString();

            if (string.IsNullOrEmpty(token) && ShareSoapHandler.DoLogin())
            {
                token = ShareSoapHandler.Token?.ToString();
            }

            // With no share token, the error reflects why: the share login's own message (or a
            // generic one) when the network is up, or a network error when it is down.
            if (string.IsNullOrEmpty(token))
            {
                if (NetworkWatcher.IsAvailable)
                {
                    string errMsg = ShareLoginResultHandler.GetErrorMessageForResult(ShareSoapHandler.LoginStatus, null);
                    if (string.IsNullOrEmpty(errMsg)) { errMsg = ShareSoapHandler.LoginErrorMessage; }
                    if (string.IsNullOrEmpty(errMsg)) { errMsg = LocaleStrings.Instance.GenericLogin; }
                    ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = (int)ErrorCodes.GenericLogin, ErrorMessage = errMsg });
                }
                else
                {
                    ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = EXCEPTION_CODE_NETWORK_ERROR, ErrorMessage = LocaleStrings.Instance.GenericNetworkError });
                }
            }

            // rc keeps -1 until a login call returns, and the login result drives everything that
            // follows.
            int rc = -1;
            NetworkCredential creds = null;
            if (!isUploadRequest)
            {
                if (storInfo.IsAlterAuth)
                {
                    // Alternate-auth storages log in with their own stored user name and password.
                    creds = new NetworkCredential(storInfo.Credentials.UserName, storInfo.Credentials.Password);
                }
                else
                {
                    if (ShareSoapHandler == null)
                    {
                        throw new Exception(string.Format("ShareSoapHandler property not set while Storage '{0}' uses System authentication !", storInfo.Name));
                    }
                    // System-auth storages reuse the credentials of the last share login; none
                    // means the login cannot continue.
                    creds = ShareSoapHandler.GetLastCredentials();
                    if (creds == null)
                    {
                        throw new Exception(string.Format("Credentials not set while Storage '{0}' uses System authentication !", storInfo.Name));
                    }
                }

                this.LogI("storageName - " + storageName + ", url - " + storInfo.Url + ", type - " + storInfo.Type.ToString() + ", username - " + creds.UserName);
            }
            else
            {
                this.LogI("uploadRequestId - " + storageName);
            }

            // Upload requests use LoginEx with the share token; storages use Login.
            rc = isUploadRequest ? LoginEx(token, storageName) : Login(storInfo, creds, token);

            if (rc == -1) // if soap error...
            {
                // When the call failed at the SOAP level, the share login is renewed once and the
                // storage login repeated with the new token.
                if (ShareSoapHandler.DoLogin())
                {
                    token = ShareSoapHandler.Token?.ToString();
                    if (!string.IsNullOrEmpty(token))
                    {
                        rc = isUploadRequest ? LoginEx(token, storageName) : Login(storInfo, creds, token);
                    }
                }
            }
            else if (rc != 0)
            {
                // A non-zero server code is mapped by the LoginStatus that the login handler left
                // on the storage; upload requests skip this mapping.
                this.LogI("rc - {0}, isUploadRequest - {1}", rc, isUploadRequest);

                if (!isUploadRequest)
                {
                    this.LogI("Storage - {0}, LoginStatus - {1}", storInfo.Name, storInfo.LoginStatus.ToString());

                    // Alternate-auth storages are blocked at once on a bad password so that stored
                    // credentials are not retried. System-auth storages retry once with a new
                    // share token. Both branches then throw, unless that retry succeeds.
                    if (storInfo.LoginStatus == StorageLoginStatus.InvalidUsernameOrPassword)
                    {
                        // The alternate-auth branch sets BlockLogin; the system-auth branch may
                        // set a new rc through its retry.
                        this.LogI("Storage - {0}, IsAlterAuth - {1}", storInfo.Name, storInfo.IsAlterAuth);
                        if (storInfo.IsAlterAuth)
                        {
                            this.LogI("Storage - {0}, LOGIN BLOCKED!!!", storInfo.Name);
                            storInfo.BlockLogin = true;
                        }
                        else
                        {
                            this.LogI("Storage - {0}, TRY RE-LOGIN ShareWS", storInfo.Name);
                            if (ShareSoapHandler.DoLogin())
                            {
                                this.LogI("Storage - {0}, ShareWS Re-login SUCCESS. Status - {1}", storInfo.Name, ShareSoapHandler.LoginStatus.ToString());

                                token = ShareSoapHandler.Token?.ToString();
                                if (!string.IsNullOrEmpty(token))
                                {
                                    rc = Login(storInfo, creds, token);
                                }
                            }
                            else
                            {
                                this.LogI("Storage - {0}, ShareWS Re-login FAILURE!!! Status - {1}", storInfo.Name, ShareSoapHandler.LoginStatus.ToString());
                            }
                        }

                        if (storInfo.BlockLogin)
                        {
                            // This throw runs for alternate-auth storages, which are blocked above
                            // and not retried.
                            ThrowDorviVioError(METHOD_LOGIN, new StorageLoginSoapResult { ErrorCode = -11, ErrorMessage = string.Format(LocaleStrings.Instance.LoginStorageBlocked, storInfo.Name), Result = storInfo.LoginStatus });
                        }
                        else if (rc != 0)
                        {
                            // Reached for system-auth storages whose retry still did not return 0.
                            ThrowDorviVioError(METHOD_LOGIN, new StorageLoginSoapResult { ErrorCode = -12, ErrorMessage = LocaleStrings.Instance.LoginStatusInvalidPassword, Result = storInfo.LoginStatus });
                        }
                    }
                    else if (storInfo.LoginStatus == StorageLoginStatus.NoPermissions)
                    {
                        // A storage the user may not access gets its own error code and
                        // NoPermissions as the result.
                        ThrowDorviVioError(METHOD_LOGIN, new StorageLoginSoapResult { ErrorCode = (int)ErrorCodes.StorageLoginNoPermissions, ErrorMessage = LocaleStrings.Instance.LoginStatusNoPermissions, Result = StorageLoginStatus.NoPermissions });
                    }
                    else if (storInfo.LoginStatus == StorageLoginStatus.InvalidESToken)
                    {
                        // The server rejected the share token; the error is built the same way as
                        // when no share token could be obtained.
                        if (NetworkWatcher.IsAvailable)
                        {
                            string errMsg = ShareLoginResultHandler.GetErrorMessageForResult(ShareSoapHandler.LoginStatus, null);
                            if (string.IsNullOrEmpty(errMsg)) { errMsg = ShareSoapHandler.LoginErrorMessage; }
                            if (string.IsNullOrEmpty(errMsg)) { errMsg = LocaleStrings.Instance.GenericLogin; }
                            ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = (int)ErrorCodes.GenericLogin, ErrorMessage = errMsg });
                        }
                        else
                        {
                            ThrowDorviVioError(METHOD_LOGIN, new SoapResult { ErrorCode = EXCEPTION_CODE_NETWORK_ERROR, ErrorMessage = LocaleStrings.Instance.GenericNetworkError });
                        }
                    }
                }
            }

            // Any successful login lifts a block left by earlier failures.
            if (rc == 0)
            {
                this.LogI("Clear BlockLogin for Storage - {0}", storInfo.Name);
                storInfo.BlockLogin = false;
            }

            OnStorageLoginResult?.Invoke(storInfo);

            // Storages are judged by GetLoginStatus (status Success and a token); upload requests
            // by rc alone.
            return (!isUploadRequest && GetLoginStatus(storInfo)) || (isUploadRequest && rc == 0);
        }

        /// <summary>
        /// Sends one storage login and returns its error code, or EXCEPTION_CODE_CALL_SOAP_ERROR
        /// when no result came back. LoginStatus and LoginErrorMessage on the storage are updated
        /// from a StorageLoginSoapResult.
        /// </summary>
        private int Login(StorageInfo storageInfo, NetworkCredential credentials, string esToken)
        {
            string _esToken = esToken;

            // The old token is cleared first so that a failed login leaves the storage without a
            // token.
            ResetTokenForStorage(storageInfo.Name);

            StorageLoginResultHandler resHandler = new StorageLoginResultHandler(storageInfo);

            // When the share login has a secret token and a server key, the ES token is not sent
            // as a parameter.
            if (this.ShareSoapHandler?.SecretToken != null && !string.IsNullOrEmpty(this.ShareSoapHandler.ServerKey))
            {
                _esToken = null;
            }

            SoapResult soapResult = null;

            // SSO goes through the AD handler for storages that do not use alternate auth; its
            // result is processed under the AD.LoginMobile name with the storage name as
            // extraValue.
            if (IsUseSSO && !storageInfo.IsAlterAuth && this.AdSoapHandler != null)
            {
                this.AdSoapHandler.UseLogin2 = this.UseLogin2;
                soapResult = this.AdSoapHandler.LoginMobile(storageInfo, _esToken,
                    (resultValue) => this.ProcessResult(METHOD_AD_LOGIN_MOBILE, new object[] { storageInfo.Url, storageInfo.Type.ToString().ToUpper(), _esToken }, storageInfo.Name, resultValue, null, resHandler.HandleResult, 0));
            }
            else
            {
                if (!fNoStorageLogin)
                {
                    string user = null;
                    string pass = null;
                    string encryptedCreds = null;
                    string storUrl = null;
                    // Only alternate-auth storages and storages with NoAccess send a user name and
                    // password; others send null and rely on the ES token.
                    if (storageInfo.IsAlterAuth || storageInfo.Access == Provision.StorageAccess.NoAccess)
                    {
                        user = credentials.UserName;
                        pass = credentials.Password;
                    }

                    // With a server key, the credentials are serialized with XmlUtil,
                    // RSA-encrypted with that key and sent as Base64 in the options, and the plain
                    // user and password parameters become null.
                    if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(this.ShareSoapHandler.ServerKey))
                    {
                        string _json = XmlUtil.SerializeToXml(new Credentials { Username = user, Password = pass }, true);
                        encryptedCreds = Convert.ToBase64String(RSAHelper.Encrypt(this.ShareSoapHandler.ServerKey, _json));

                        user = null;
                        pass = null;
                    }

                    // The storage URL is sent only when the storage has no server id (Id below 1);
                    // otherwise StorageId in the options identifies it.
                    if (storageInfo.Id < 1) { storUrl = storageInfo.Url; }

                    soapResult = CallSoapService(METHOD_STORAGE_LOGIN,
                        new object[] { user, pass, storUrl, storageInfo.Type.ToString().ToUpper(), _esToken, new LoginStorageOptions { SharedStorage = storageInfo.IsShared, StorageId = storageInfo.Id, Credentials = encryptedCreds } },
                        storageInfo.Name, null, resHandler.HandleResult);
                }

                // A 404 or InvalidOperationException network error means Storage.Login is missing;
                // the flag is set and Login or Login2 is used from then on, with the plain
                // credentials and the full URL.
                if (fNoStorageLogin || (soapResult.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && soapResult.ErrorMessage != null && (soapResult.ErrorMessage.Contains("404: Not Found") || soapResult.ErrorMessage.StartsWith("InvalidOperationException:"))))
                {
                    fNoStorageLogin = true;
                    soapResult = CallSoapService(UseLogin2 ? METHOD_LOGIN_2 : METHOD_LOGIN, new object[] { credentials.UserName, credentials.Password, storageInfo.Url, storageInfo.Type.ToString().ToUpper(), _esToken }, storageInfo.Name, null, resHandler.HandleResult);
                }
                else
                if (soapResult?.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR)
                {
                    // Other network errors from Storage.Login are thrown at once instead of being
                    // returned as an rc.
                    ThrowDorviVioError(METHOD_STORAGE_LOGIN, soapResult);
                }
            }

            if (soapResult is StorageLoginSoapResult storageResult)
            {
                storageInfo.LoginStatus = storageResult.Result;
                storageInfo.LoginErrorMessage = storageResult.ErrorMessage;
            }

            if (soapResult == null)
            {
                return EXCEPTION_CODE_CALL_SOAP_ERROR;
            }

            return soapResult.ErrorCode;
        }

        /// <summary>
        /// Logs in to an upload request with the share token and caches the returned token under
        /// the request id when the result status is Success. Returns the error code, or
        /// EXCEPTION_CODE_CALL_SOAP_ERROR when there was no result.
        /// </summary>
        private int LoginEx(string esToken, string uploadRequestId)
        {
            UploadRequestLoginResultHandler resHandler = new UploadRequestLoginResultHandler();

            // No extraValue is passed, so this call is not tied to any storage or its login lock.
            SoapResult soapResult = CallSoapService(METHOD_LOGIN_EX, new object[] { esToken, uploadRequestId }, null, null, resHandler.HandleResult);
            if (soapResult is UploadRequestLoginSoapResult && ((UploadRequestLoginSoapResult)soapResult).Result == UploadRequestLoginStatus.Success)
            {
                fUploadRequests[uploadRequestId] = ((UploadRequestLoginSoapResult)soapResult).Token;
            }

            if (soapResult == null)
            {
                return EXCEPTION_CODE_CALL_SOAP_ERROR;
            }

            return soapResult.ErrorCode;
        }

        /// <summary>
        /// Task wrapper for a non-recursive listing that keeps only the files and LastEventId.
        /// </summary>
        public Task<GetFilesResult> GetFiles(string storageName, string relPath)
        {
            return Task.Run(() =>
            {
                var ret = GetFiles(storageName, relPath, false, false, null);
                return new GetFilesResult
                {
                    LastEventId = ret.LastEventId,
                    Files = ret.Result,
                };
            });
        }

        /// <summary>
        /// Task wrapper for changes since an event id: asks for the last event id and converts each
        /// returned file to a SyncFileInfo.
        /// </summary>
        public Task<GetSyncEventsResult> GetFilesChanges(string storageName, string relPath, int? sinceEventId)
        {
            return Task.Run(() =>
            {
                var ret = GetFiles(storageName, relPath, false, true, sinceEventId);
                return new GetSyncEventsResult
                {
                    LastEventId = ret.LastEventId,
                    Events = ret.Result.ConvertAll(f => new SyncFileInfo(f)),
                };
            });
        }

        /// <summary>
        /// Synchronous listing; ValidateStorageName logs the storage in or throws, so
        /// GetFilesInternal gets a storage with a token.
        /// </summary>
        public GetFilesSoapResult GetFiles(string storageName, string relPath, bool isRecursive, bool returnLastEventId, int? sinceEventId, bool isCalculateFolderSize = false)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_GET_FILES, null);
            return GetFilesInternal(storInfo, relPath, isRecursive, returnLastEventId, sinceEventId, isCalculateFolderSize);
        }

        /// <summary>
        /// Favorites come from the share handler, not the storage service; its result fields are
        /// copied into a generic SoapResult.
        /// </summary>
        public Task<SoapResult<IEnumerable<FavoriteItem>>> GetFavoriteItems()
        {
            return Task.Run(() =>
            {
                var ret = fShareSoapHandler.GetFavoritesAll();
                return new SoapResult<IEnumerable<FavoriteItem>>
                {
                    ErrorCode = ret.ResultCode,
                    ErrorMessage = ret.ErrorMessage,
                    ErrorDetails = ret.ErrorDetails,
                    Result = ret.Items,
                };
            });
        }

        /// <summary>
        /// Delegated to the share handler on the thread pool.
        /// </summary>
        public Task<YesNoSoapResult> DeleteFavouriteItems(int[] favouritesIds)
        {
            return Task.Run(() => fShareSoapHandler._DeleteFavouriteItems(favouritesIds));
        }

        public Task<SoapResult<IEnumerable<ESFileInfo>>> AddFavouriteItems(string driveName, IEnumerable<string> items, string relPath)
        {
            return Task.Run(() =>
            {
                List<ESFileInfo> files = AddFavouriteItems(driveName, relPath, items.ToList());
                return new SoapResult<IEnumerable<ESFileInfo>>
                {
                    Result = files,
                };
            });
        }

        /// <summary>
        /// Adds items to favorites on one storage and returns the file entries the server sends
        /// back. A result that is not a GetFilesSoapResult or has a non-zero code goes to
        /// ThrowDorviVioError.
        /// </summary>
        public List<ESFileInfo> AddFavouriteItems(string storageName, string relPath, IList<string> items)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_STORAGE_ADD_FAVOURITE_ITEMS, null);
            if (storInfo == null || storInfo.Token == null)
            {
                return null;
            }

            var handler = new GetFilesResultHandler(storInfo.Name, storInfo.Url, ShareSoapHandler?.WsVersion, relPath, true);
            var options = new AddFavoriteItemsOptions
            {
                Token = IsSecureLogin ? null : storInfo.Token.ToString(),
                Items = items.ToArray(),
            };

            var result = CallSoapService(METHOD_STORAGE_ADD_FAVOURITE_ITEMS, new object[] { options }, storInfo.Name, null, handler.HandleResult);
            if (result is GetFilesSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_STORAGE_ADD_FAVOURITE_ITEMS, result);
            }

            return ((GetFilesSoapResult)result).Result;
        }

        /// <summary>
        /// Task wrapper that copies the policy result's own codes into the outer SoapResult and
        /// also returns the policy object as Result.
        /// </summary>
        public Task<SoapResult<GetDocumentsPolicyResult>> GetFilesPolicy(string driveName, IList<string> files, bool validateIsShareEnabled = true)
            => Task.Run(() =>
            {
                GetDocumentsPolicyResult ret = GetDocumentsPolicy(driveName, files, validateIsShareEnabled);
                return new SoapResult<GetDocumentsPolicyResult>
                {
                    ErrorCode = ret.ResultCode,
                    ErrorMessage = ret.ErrorMessage,
                    ErrorDetails = ret.ErrorDetails,
                    Result = ret,
                };
            });

        /// <summary>
        /// Asks for the documents policy of the given files; a null or empty list returns null
        /// without a call. The storage token is added by CallSoapServiceForSpecificResult.
        /// </summary>
        public GetDocumentsPolicyResult GetDocumentsPolicy(string storageName, IList<string> files, bool validateIsShareEnabled = true)
        {
            if (files == null || files.Count == 0)
            {
                return null;
            }
            var options = new GetDocumentsPolicyOptions
            {
                Files = files.ToArray(),
                ValidateIsShareEnabled = validateIsShareEnabled
            };

            var result = CallSoapServiceForSpecificResult(METHOD_STORAGE_GET_DOCUMENTS_POLICY, new object[] { options }, storageName, null, new GetDocumentsPolicyResultHandler(), typeof(SoapResult));
            return result.Result as GetDocumentsPolicyResult;
        }

        /// <summary>
        /// Preview URLs are not offered here; the task comes back already faulted with
        /// NotSupportedException.
        /// </summary>
        public Task<StringSoapResult> GetPreviewUrl(string driveName, string relPath)
        {
            return Task.FromException<StringSoapResult>(new NotSupportedException());
        }

        /// <summary>
        /// Searches below relPath and returns every match in a single page (page 0 of size
        /// int.MaxValue). It uses the listing timeout and the listing result handler, so results
        /// are file entries.
        /// </summary>
        public List<ESFileInfo> SearchInStorage(string storageName, string relPath, string searchText, bool isRecursive)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_STORAGE_SEARCH_IN_STORAGE, null);
            if (storInfo == null || storInfo.Token == null)
            {
                return null;
            }

            string storFullPath = GetStoragePath(relPath, storInfo);

            GetFilesResultHandler handler = new GetFilesResultHandler(storInfo.Name, storInfo.Url, ShareSoapHandler?.WsVersion, relPath, true);

            SoapResult result = CallSoapService(METHOD_STORAGE_SEARCH_IN_STORAGE,
                new object[] {
                    storFullPath,
                    searchText,
                        new SearchInStorageOptions
                        {
                            Token = IsSecureLogin ? null : storInfo.Token.ToString(),
                            PageNum = 0,
                            PageSize = int.MaxValue,
                            IsRecursive = isRecursive,
                        }

                },
                storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);

            if (result is GetFilesSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_STORAGE_SEARCH_IN_STORAGE, result);
            }

            return ((GetFilesSoapResult)result).Result;
        }

        /// <summary>
        /// Lists unfinished uploads on a storage; the cast assumes the handler built a
        /// GetPartialUploadSoapResult.
        /// </summary>
        public List<PartialUploadFileInfo> GetPartialUploadList(string storageName)
        {
            CommonStorageOptions storageOptions = new CommonStorageOptions
            {
                Token = GetToken(storageName),
            };

            var result = (GetPartialUploadSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_GET_PARTIAL_UPLOAD_LIST, new object[] { storageOptions }, storageName, null, new GetPartialUploadResultHandler(), typeof(GetPartialUploadSoapResult));

            return result.Result;
        }

        /// <summary>
        /// Cancels one unfinished upload by its numeric id and returns the raw result without
        /// throwing on a non-zero code.
        /// </summary>
        public SoapResult CancelPartialUpload(int partialUploadId, string storageName)
        {
            CancelPartialUploadOptions storageOptions = new CancelPartialUploadOptions
            {
                Token = GetToken(storageName),
                PartialUploadId = partialUploadId,
            };

            var result = CallSoapServiceForSpecificResult(METHOD_STORAGE_CANCEL_PARTIAL_UPLOAD, new object[] { storageOptions }, storageName, null, new CancelPartialUploadResultHandler(), typeof(GetPartialUploadSoapResult));

            return result;
        }

        /// <summary>
        /// Lists a folder through the newest method the server has: Storage.GetFiles, then
        /// GetFiles3, GetFiles2 and GetFiles on the mobile proxy. Returns null for a storage
        /// without a token, and sends any failure that is left after the fallbacks to
        /// ThrowDorviVioError.
        /// </summary>
        private GetFilesSoapResult GetFilesInternal(StorageInfo storInfo, string relPath, bool isRecursive, bool returnLastEventId, int? sinceEventId, bool isCalculateFolderSize, bool returnAllEvents = false)
        {
            if (storInfo == null || storInfo.Token == null)
            {
                return null;
            }

            string storFullPath = GetStoragePath(relPath, storInfo);

            GetFilesResultHandler handler = new GetFilesResultHandler(storInfo.Name, storInfo.Url, ShareSoapHandler?.WsVersion, relPath, true);

            // An empty result stands in when Storage.GetFiles is skipped, so the checks below can
            // read its fields.
            SoapResult result = new SoapResult();

            if (!fNoStorageGetFiles)
            {
                result = CallSoapService(METHOD_STORAGE_GET_FILES,
                    new object[]
                    {
                        storFullPath,
                        new GetFilesOptions
                        {
                            IsRecursive = isRecursive,
                            Interval = 0,
                            SupportRenames = true,
                            CalculateFolderSize = isCalculateFolderSize,
                            GetFileVersionsInfo = false,
                            InspectSharedOut = true,
                            InspectSharedDrives = true,
                            SinceEventId = sinceEventId,
                            ReturnLastEventId = returnLastEventId,
                            ReturnAllEvents = returnAllEvents,
                            Token = IsSecureLogin ? null : storInfo.Token.ToString(),
                            InspectFileRequests = true
                        }
                    },
                    storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
            }

            // A 404 or InvalidOperationException network error marks Storage.GetFiles as missing
            // for this server; after that the legacy chain runs directly.
            if (fNoStorageGetFiles || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && (result.ErrorMessage.Contains("404: Not Found") || result.ErrorMessage.StartsWith("InvalidOperationException:"))))
            {
                fNoStorageGetFiles = true;
                // Reflection on the mobile proxy type decides whether GetFiles3 can be called at
                // all; a name that is not on the proxy, or a set flag, gives null and moves on to
                // the next method.
                var methodInfo = fNoGetFiles3 ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILES_3, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                if (methodInfo != null)
                {
                    result = CallSoapService(METHOD_GET_FILES_3, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                }

                // The server rejecting the GetFiles3 SOAPAction marks it missing; GetFiles2
                // returns the listing as a string, so the handler is switched to string mode.
                if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFiles3.")))
                {
                    if (methodInfo != null) { fNoGetFiles3 = true; }
                    methodInfo = fNoGetFiles2 ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILES_2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                    if (methodInfo != null)
                    {
                        handler.IsResultString = true;
                        result = CallSoapService(METHOD_GET_FILES_2, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                    }

                    // The last fallback also turns off the handler's CheckEOFL check, since plain
                    // GetFiles is read without it.
                    if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_CALL_SOAP_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFiles2.")))
                    {
                        if (methodInfo != null) { fNoGetFiles2 = true; }
                        handler.CheckEOFL = false;
                        handler.IsResultString = true;
                        result = CallSoapService(METHOD_GET_FILES, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                    }
                }
            }

            if (result is GetFilesSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_FILES, result);
            }

            return (GetFilesSoapResult)result;
        }

        /// <summary>
        /// Lists what changed in the last interval seconds, falling back from Storage.GetFiles to
        /// GetFileChangesInLastXSec3, 2 and the plain one, and finally to a full GetFiles listing.
        /// The interval is cast to int for the options. Example: interval 30 sends Interval 30.
        /// </summary>
        public GetFilesSoapResult GetFileChangesInLastXSec(string storageName, string relPath, bool isRecursive, long interval, bool returnLastEventId, int? sinceEventId, bool returnAllEvents = false)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC, null);

            // The storage comes from ValidateStorageName, which throws instead of returning null,
            // so the token read below is set.
            string storFullPath = GetStoragePath(relPath, storInfo);

            GetFilesResultHandler handler = new GetFilesResultHandler(storInfo.Name, storInfo.Url, ShareSoapHandler?.WsVersion, relPath, true);

            SoapResult result = new SoapResult();

            if (!fNoStorageGetFiles)
            {
                result = CallSoapService(METHOD_STORAGE_GET_FILES,
                    new object[] {
                        storFullPath,
                        new GetFilesOptions { IsRecursive = isRecursive, Interval = (int)interval, SupportRenames = true, ReturnLastEventId = returnLastEventId, SinceEventId = sinceEventId, ReturnAllEvents = returnAllEvents, Token = IsSecureLogin ? null : storInfo.Token.ToString() }
                    },
                    storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
            }

            if (fNoStorageGetFiles || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && (result.ErrorMessage.Contains("404: Not Found") || result.ErrorMessage.StartsWith("InvalidOperationException:"))))
            {
                fNoStorageGetFiles = true;
                var methodInfo = fNoGetFileChangeInLastXSec3 ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_3, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                if (methodInfo != null)
                {
                    result = CallSoapService(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_3, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, interval, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                }

                if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFileChangesInLastXSec3.")))
                {
                    if (methodInfo != null) { fNoGetFileChangeInLastXSec3 = true; }
                    methodInfo = fNoGetFileChangeInLastXSec2 ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                    if (methodInfo != null)
                    {
                        handler.IsResultString = true;
                        result = CallSoapService(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC_2, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, interval, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                    }

                    // The plain method is used only when the proxy has it;
                    // fNoGetFileChangeInLastXSec2 is set in that case.
                    if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFileChangesInLastXSec2.")))
                    {
                        methodInfo = fNoGetFileChangeInLastXSec ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                        if (methodInfo != null)
                        {
                            fNoGetFileChangeInLastXSec2 = true;
                            handler.CheckEOFL = false;
                            handler.IsResultString = true;
                            result = CallSoapService(METHOD_GET_FILE_CHANGES_IN_LAST_X_SEC, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath, isRecursive, interval, false }, storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);
                        }
                    }
                }

                // If no change method could be called, or the plain one is missing, a full listing
                // of the same path is returned instead of changes.
                if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_CALL_SOAP_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFileChangesInLastXSec.")))
                {
                    if (methodInfo != null) { fNoGetFileChangeInLastXSec = true; }
                    return GetFiles(storageName, storFullPath, isRecursive, returnLastEventId, sinceEventId);
                }
            }

            if (result is GetFilesSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_FILES, result);
            }

            return (GetFilesSoapResult)result;
        }

        /// <summary>
        /// Task wrapper that returns the recycle-bin entries as the Result.
        /// </summary>
        public Task<SoapResult<IEnumerable<RBFileInfo>>> GetRecycleBinItems(string driveName)
        {
            return Task.Run(() =>
            {
                List<RBFileInfo> ret = _GetRecycleBinItems(driveName);
                return new SoapResult<IEnumerable<RBFileInfo>>
                {
                    Result = ret,
                };
            });
        }

        /// <summary>
        /// Reads the recycle bin through the listing handler and casts each entry to RBFileInfo; a
        /// null list from the server stays null. Validation and errors are reported under the
        /// SearchInStorage name.
        /// </summary>
        public List<RBFileInfo> _GetRecycleBinItems(string storageName)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_STORAGE_SEARCH_IN_STORAGE, null);
            if (storInfo == null || storInfo.Token == null)
            {
                return null;
            }

            GetFilesResultHandler handler = new GetFilesResultHandler(storInfo.Name, storInfo.Url, ShareSoapHandler?.WsVersion, "", true);

            SoapResult result = CallSoapService(METHOD_STORAGE_GET_RECYCLEBIN_ITEMS,
                new object[] {
                    new GetRecycleBinItemsOptions { Token = IsSecureLogin ? null : storInfo.Token.ToString() },
                },
                storInfo.Name, new GetFilesRequestParameters(fGetFilesTimeout), handler.HandleResult);

            if (result is GetFilesSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_STORAGE_SEARCH_IN_STORAGE, result);
            }

            return ((GetFilesSoapResult)result).Result?.ConvertAll(f => (RBFileInfo)f);
        }

        /// <summary>
        /// A null item list becomes a null array, which is sent as "remove all". The operation id
        /// from the server is returned; Result is always true, and ErrorDetails is filled with the
        /// error message.
        /// </summary>
        public Task<YesNoSoapResult> RemoveRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items)
        {
            var rbItems = items?.Select(item => new RecycleBinItem
            {
                Url = item.ServerPath,
                IsFolder = item.IsFolder,
            }).ToArray();

            return Task.Run(() =>
            {
                GuidSoapResult result = _RemoveRecycleBinItems(driveName, rbItems, rbItems == null);
                return new YesNoSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorDetails = result.ErrorMessage,
                    ErrorMessage = result.ErrorMessage,
                    OperationId = result.Result,
                    Result = true,
                };
            });
        }

        /// <summary>
        /// Remove-all requests use the listing timeout; removing listed items uses the default
        /// request parameters.
        /// </summary>
        public GuidSoapResult _RemoveRecycleBinItems(string storageName, RecycleBinItem[] recycleBinItems, bool isRemoveAll)
        {
            return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_REMOVE_RECYCLE_BIN_ITEMS,
                new object[] { new RemoveRecycleBinItemsOptions { Items = recycleBinItems, RemoveAll = isRemoveAll } },
                storageName, isRemoveAll ? new GetFilesRequestParameters(fGetFilesTimeout) : null,
                new RemoveRecycleBinItemsResultHandler(), typeof(GuidSoapResult));
        }

        /// <summary>
        /// Starts a folder-size job and returns its operation id; the size itself is not in this
        /// result.
        /// </summary>
        public Task<FolderSizeSoapResult> GetFolderSize(string driveName, string relPath)
        {
            return Task.Run(() =>
            {
                var result = _GetFolderSize(driveName, relPath);
                return new FolderSizeSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorDetails = result.ErrorDetails,
                    ErrorMessage = result.ErrorMessage,
                    OperationId = result.Result,
                    Result = null,
                };
            });
        }

        public GuidSoapResult _GetFolderSize(string storageName, string path)
        {
            return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_GET_FOLDER_SIZE,
                new object[] { new GetFolderSizeOptions { Path = path } },
                storageName, null,
                new GuidResultHandler(), typeof(GuidSoapResult));
        }

        /// <summary>
        /// Converts items to server paths and folder flags; unlike removal, a null item list is not
        /// handled here.
        /// </summary>
        public Task<PartialYesNoSoapResult> RestoreRecycleBinItems(string driveName, IEnumerable<RBFileInfo> items, bool isOverwrite)
        {
            var rbItems = items.Select(item => new RecycleBinItem
            {
                Url = item.ServerPath,
                IsFolder = item.IsFolder,
            }).ToArray();

            return Task.Run(() => _RestoreRecycleBinItems(driveName, rbItems, isOverwrite));
        }

        public PartialYesNoSoapResult _RestoreRecycleBinItems(string storageName, RecycleBinItem[] recycleBinItems, bool isOverwrite)
        {
            return (PartialYesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_RESTORE_RECYCLE_BIN_ITEMS,
                new object[] { new RestoreRecycleBinItemsOptions { Items = recycleBinItems, Overwrite = isOverwrite } },
                storageName, null,
                new PartialYesNoResultHandler(), typeof(PartialYesNoSoapResult));
        }

        /// <summary>
        /// Lists the root of an upload request with a temporary StorageInfo built from its token;
        /// this StorageInfo is not added to fTokens. Null when no token can be obtained.
        /// </summary>
        public List<ESFileInfo> GetFilesForUploadRequest(string uploadRequestId)
        {
            string token = GetTokenForUploadRequest(uploadRequestId);
            if (string.IsNullOrEmpty(token)) { return null; }

            StorageInfo storInfo = new StorageInfo { Name = uploadRequestId, Url = "", Token = Guid.Parse(token) };
            return GetFilesInternal(storInfo, "", false, false, null, false).Result;
        }

        public Task<GetFileInfoSoapResult> GetFileInfo(string driveName, string path)
        {
            return Task.Run(() => _GetFileInfo(driveName, path));
        }

        /// <summary>
        /// ValidateStorageName is given GetFileInfoSoapResult so that an invalid-storage error
        /// arrives in that result type.
        /// </summary>
        public GetFileInfoSoapResult _GetFileInfo(string storageName, string filePath)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, METHOD_GET_FILE_INFO, typeof(GetFileInfoSoapResult));
            return GetFileInfoInternal(storInfo, filePath);
        }

        /// <summary>
        /// Reads one file's info through Storage.GetFileInfo, then GetFileInfo3 and GetFileInfo
        /// when the server lacks the newer one, and throws when the final result is not a
        /// successful GetFileInfoSoapResult.
        /// </summary>
        private GetFileInfoSoapResult GetFileInfoInternal(StorageInfo storInfo, string relPath)
        {
            string storFullPath = GetStoragePath(relPath, storInfo);

            GetFileInfoResultHandler handler = new GetFileInfoResultHandler();

            SoapResult result = new SoapResult();

            if (!fNoStorageGetFileInfo)
            {
                result = CallSoapService(METHOD_STORAGE_GET_FILE_INFO,
                    new object[] { storFullPath, new GetFileInfoOptions { Token = IsSecureLogin ? null : storInfo.Token.ToString() } },
                    storInfo.Name, null, handler.HandleResult);
            }

            if (fNoStorageGetFileInfo || (result.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && result.ErrorMessage != null && (result.ErrorMessage.Contains("404: Not Found") || result.ErrorMessage.StartsWith("InvalidOperationException:"))))
            {
                fNoStorageGetFileInfo = true;
                var methodInfo = fNoGetFileInfo3 ? null : fSoapClient.SoapClientType.GetMethod(METHOD_GET_FILE_INFO_3, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod);
                if (methodInfo != null)
                {
                    result = CallSoapService(METHOD_GET_FILE_INFO_3, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath }, storInfo.Name, null, handler.HandleResult);
                }

                // A rejected GetFileInfo3 SOAPAction marks it missing, and the plain GetFileInfo
                // is called with the same token and path.
                if (methodInfo == null || (result.ErrorCode == EXCEPTION_CODE_CALL_SOAP_ERROR && result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/GetFileInfo3.")))
                {
                    if (methodInfo != null) { fNoGetFileInfo3 = true; }
                    result = CallSoapService(METHOD_GET_FILE_INFO, new object[] { IsSecureLogin ? null : storInfo.Token.ToString(), storFullPath }, storInfo.Name, null, handler.HandleResult);
                }
            }

            if (result is GetFileInfoSoapResult == false || result.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_FILE_INFO, result);
            }

            return (GetFileInfoSoapResult)result;
        }


        /// <summary>
        /// Tags files and optionally clears tag categories; empty tag and category lists are sent
        /// as null rather than empty arrays.
        /// </summary>
        public SoapResult TagDocuments(IEnumerable<string> files, IEnumerable<int> tags, IEnumerable<int> clearCategories, string storageName)
        {
            string token = GetToken(storageName);
            var parameters = new object[] {
                new DorviVio.Windows.Common.EsStorage.TagDocumentsOptions
                {
                    // Overwritten by CallSoapServiceForSpecificResult, which sets the options
                    // token itself.
                    Token = token,
                    Files = files != null ? files.ToArray() : null,
                    TagIDs = tags != null && tags.Count() > 0 ? tags.ToArray() : null,
                    ClearCategories = clearCategories != null && clearCategories.Count() > 0 ? clearCategories.ToArray() : null
                }
            };
            SoapResult result = CallSoapServiceForSpecificResult(METHOD_STORAGE_TAG_DOCUMENTS, parameters, storageName, null, new TagDocumentsResultHandler(), typeof(SoapResult));
            return result;
        }

        /// <summary>
        /// Copies or moves files between storages; destNames is not passed on. Result is always
        /// true and the operation id is returned.
        /// </summary>
        public Task<YesNoSoapResult> CopyMoveFiles(string srcDriveName, string srcPath, string dstDriveName, string dstPath, List<string> files, List<string> destNames, bool isMove)
        {
            return Task.Run(() =>
            {
                var result = CopyMoveFilesToStorage(srcPath, srcDriveName, files, dstPath, dstDriveName, isMove);
                return new YesNoSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorDetails = result.ErrorDetails,
                    ErrorMessage = result.ErrorMessage,
                    OperationId = result.Result,
                    Result = true,
                };
            });
        }

        /// <summary>
        /// The call is addressed to the destination storage, while the source storage token travels
        /// in the options. The source token is read without logging in; when it is missing,
        /// ValidateStorageName logs the source storage in or throws. DoRelogin renews
        /// SourcePathToken when the call needs a relogin.
        /// </summary>
        public GuidSoapResult CopyMoveFilesToStorage(string sourcePath, string sourceStorageName, List<string> files, string destPath, string destStorageName, bool move)
        {
            string token = GetToken(sourceStorageName);
            if (token == null)
            {
                ValidateStorageName(sourceStorageName, METHOD_STORAGE_COPY_MOVE_FILES_TO_STORAGE, typeof(StringSoapResult));
            }

            return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_COPY_MOVE_FILES_TO_STORAGE,
                new object[] { new CopyMoveFilesToStorageOptions { SourcePath = sourcePath, SourcePathToken = token, Files = files != null ? files.ToArray() : null, Path = destPath, Move = move } },
                destStorageName, null,
                new CopyMoveFilesToStorageResultHandler(), typeof(GuidSoapResult));
        }

        public Task<GuidSoapResult> ZipFiles(string driveName, string relPath, IEnumerable<string> files, string zipName)
        {
            return Task.Run(() => _ZipFiles(driveName, relPath, files, zipName));
        }

        /// <summary>
        /// Zips files on the storage; the path is sent as given, without GetStoragePath.
        /// </summary>
        public GuidSoapResult _ZipFiles(string storageName, string path, IEnumerable<string> files, string zipName)
        {
            var options = new ZipFilesOptions { ZipName = zipName };
            return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_ZIP_FILES,
                new object[] { path, files != null ? files.ToArray() : null, options },
                storageName, null,
                new ZipFilesStorageResultHandler(), typeof(GuidSoapResult));
        }

        /// <summary>
        /// Common path for typed storage calls: checks the storage (logging in or throwing), puts
        /// its token into the ESOptions argument or else in front of all arguments, and sends the
        /// call under the storage's own name. Under secure login the token is null either way.
        /// </summary>
        protected override SoapResult CallSoapServiceForSpecificResult(string actionName, object[] paramValues, object extraValue, ISoapRequestParameters requestParams, SoapResultHandler resultHandler, Type typeOfResult)
        {
            string storName = (string)extraValue;
            StorageInfo storInfo = ValidateStorageName(storName, actionName, typeOfResult);

            var esOptions = paramValues != null ? paramValues.ToList().Find(p => p is ESOptions) as ESOptions : null;

            List<object> listParams = new List<object>();

            if (esOptions != null)
            {
                esOptions.Token = IsSecureLogin ? null : (IsSecureLogin ? null : storInfo.Token.ToString());
            }
            else
            {
                // Without an ESOptions, the token becomes the first argument. Example: (path,
                // files, options) becomes (token, path, files, options).
                listParams.Add(IsSecureLogin ? null : (IsSecureLogin ? null : storInfo.Token.ToString())); // token
            }

            if (paramValues != null && paramValues.Length > 0)
            {
                listParams.AddRange(paramValues);
            }

            return base.CallSoapServiceForSpecificResult(actionName, listParams.ToArray(), storInfo.Name, requestParams, resultHandler, typeOfResult);
        }

        /// <summary>
        /// Returns a storage that has a token, logging in if needed. Otherwise it builds an error
        /// result of typeOfResult (or a plain SoapResult) with the invalid-storage code and the
        /// storage's own login message when there is one, and passes it to ThrowDorviVioError.
        /// </summary>
        private StorageInfo ValidateStorageName(string storageName, string actionName, Type typeOfResult)
        {
            StorageInfo storInfo = GetStorageInfo(storageName);
            if (storInfo == null || storInfo.Token == null)
            {
                SoapResult sr = typeOfResult != null ? (SoapResult)Activator.CreateInstance(typeOfResult) : new SoapResult();
                sr.ErrorCode = EXCEPTION_CODE_INVALID_STORAGE;
                if (string.IsNullOrEmpty(storInfo?.LoginErrorMessage)) { sr.ErrorMessage = EXCEPTION_MESSAGE_INVALID_STORAGE; }
                else { sr.ErrorMessage = storInfo.LoginErrorMessage; }
                ThrowDorviVioError(actionName, sr);
            }

            return storInfo;
        }

        /// <summary>
        /// Calls a method whose arguments are token, full path and extras, or full path and extras
        /// when the token goes into an ESOptions extra. Without a handler,
        /// StorageMethodResultHandler is used. A non-zero code or a result that is not a
        /// StringSoapResult goes to ThrowDorviVioError.
        /// </summary>
        public StringSoapResult CallSoapServiceStorageMethod(string actionName, string relPath, object[] extraParams, string storageName, ISoapRequestParameters requestParams, SoapResultHandlerDelegate handler)
        {
            StorageInfo storInfo = ValidateStorageName(storageName, actionName, typeof(StringSoapResult));

            string storFullPath = GetStoragePath(relPath, storInfo);

            var esOptions = extraParams != null ? extraParams.ToList().Find(p => p is ESOptions) as ESOptions : null;

            List<object> listParams = new List<object>();

            if (esOptions != null)
            {
                esOptions.Token = IsSecureLogin ? null : (IsSecureLogin ? null : storInfo.Token.ToString());
            }
            else
            {
                listParams.Add(IsSecureLogin ? null : (IsSecureLogin ? null : storInfo.Token.ToString())); // token
            }
            listParams.Add(storFullPath);
            if (extraParams != null && extraParams.Length > 0)
            {
                listParams.AddRange(extraParams);
            }

            var result = CallSoapService(actionName, listParams.ToArray(), storInfo.Name, requestParams, handler != null ? handler : new StorageMethodResultHandler().HandleResult);
            if (result.ErrorCode != 0 || result is StringSoapResult == false)
            {
                ThrowDorviVioError(actionName, result);
            }

            return (StringSoapResult)result;
        }

        /// <summary>
        /// Permissions come back as text; the inline handler copies the mobile result's Result and
        /// error fields into a StringSoapResult.
        /// </summary>
        public StringSoapResult GetPermissions(string relPath, string storageName)
        {
            return CallSoapServiceStorageMethod(METHOD_GET_PERMISSIONS, relPath, null, storageName, null, (result) =>
            {
                DorviVio.Windows.Common.EsMobile.GetPermissionsResult osr = result as DorviVio.Windows.Common.EsMobile.GetPermissionsResult;
                return new StringSoapResult
                {
                    Result = osr.Result,
                    ErrorCode = osr.ResultCode,
                    ErrorMessage = osr.ErrorMessage,
                    ErrorDetails = osr.ErrorDetails,
                };
            });
        }

        /// <summary>
        /// Joins relPath and folderName with the storage separator, adding it only when relPath
        /// lacks one. Example with "/": "a" and "b" give "a/b", "a/" and "b" give "a/b", and an
        /// empty relPath gives "b". The storage is resolved on the calling thread, and the returned
        /// file info is empty.
        /// </summary>
        public Task<GetFileInfoSoapResult> CreateFolder(string driveName, string relPath, string folderName)
        {
            StorageInfo storInfo = GetStorageInfo(driveName);
            var fullPath = string.IsNullOrEmpty(relPath) ? folderName : relPath + (relPath.EndsWith(storInfo.PathSeparator) ? "" : storInfo.PathSeparator) + folderName;
            return Task.Run(() =>
            {
                var result = _CreateFolder(fullPath, driveName);
                return new GetFileInfoSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorDetails = result.ErrorDetails,
                    ErrorMessage = result.ErrorMessage,
                    Result = new ESFileInfo(),
                };
            });
        }

        public EventIdSoapResult _CreateFolder(string relPath, string storageName)
        {
            // The empty ESOptions is where CallSoapServiceStorageMethod puts the token.
            return (EventIdSoapResult)CallSoapServiceStorageMethod(METHOD_STORAGE_CREATE_FOLDER, relPath, new object[] { new ESOptions() }, storageName, null, new CreateFolderResultHandler().HandleResult);
        }

        public Task<GetFileInfoSoapResult> CreateDocument(string driveName, string relPath, string documentKey, int[] docTagsId, int[] cleareCategoriesId)
        {
            return Task.Run(() =>
            {
                return (GetFileInfoSoapResult)_CreateDocument(relPath, documentKey, driveName, docTagsId, cleareCategoriesId);
            });
        }

        /// <summary>
        /// Creates a document from a key with optional tags; the cast expects
        /// GetFileInfoResultHandler to produce a GetFileInfoSoapResult.
        /// </summary>
        public SoapResult _CreateDocument(string relPath, string documentKey, string storageName, int[] docTagsId, int[] cleareCategoriesId)
        {
            var options = new DorviVio.Windows.Common.EsStorage.CreateDocumentOptions
            {
                DocumentKey = documentKey,
                DocumentTags = docTagsId,
                ClearCategories = cleareCategoriesId
            };
            var result = (GetFileInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_CREATE_DOCUMENT, new object[] { relPath, options }, storageName, null, new GetFileInfoResultHandler(), typeof(GetFileInfoSoapResult));
            return result;
        }

        public Task<DeleteSoapResult> DeleteFolder12(string driveName, string relPath, bool confirmed)
        {
            return Task.Run(() => DeleteFolder(relPath, confirmed, driveName));
        }

        /// <summary>
        /// Deletes a folder; the Confirmed flag is passed to the server in DeleteOptions.
        /// </summary>
        public DeleteSoapResult DeleteFolder(string relPath, bool confirmed, string storageName)
        {
            return (DeleteSoapResult)CallSoapServiceStorageMethod(METHOD_STORAGE_DELETE_FOLDER, relPath, new object[] { new DeleteOptions { Confirmed = confirmed } }, storageName, null, new DeleteResultHandler().HandleResult);
        }

        public Task<EventIdSoapResult> Rename(string driveName, string oldPath, string newPath)
        {
            return Task.Run(() => MoveFile(oldPath, newPath, driveName));
        }

        /// <summary>
        /// Renames or moves within one storage; the old and new paths are sent as given, and the
        /// empty CommonStorageOptions receives the token.
        /// </summary>
        public EventIdSoapResult MoveFile(string oldPath, string newPath, string storageName)
        {
            StorageInfo storInfo = GetStorageInfo(storageName);
            string destPath = GetStoragePath(newPath, storInfo);

            return (EventIdSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_MOVE_FILE, new object[] { oldPath, newPath, new CommonStorageOptions() }, storageName, null, new MoveFileResultHandler(), typeof(EventIdSoapResult));
        }

        /// <summary>
        /// Copies one file with Storage.CopyFile, or with the legacy CopyFile once the server has
        /// rejected the Storage.CopyFile SOAPAction. The result is returned as a GuidSoapResult,
        /// wrapping it when it is another type.
        /// </summary>
        public GuidSoapResult CopyFile(string oldPath, string newPath, string storageName)
        {
            SoapResult result = null;
            if (!fNoStorageCopyFile)
            {
                result = CallSoapServiceForSpecificResult(METHOD_STORAGE_COPY_FILE, new object[] { oldPath, newPath, new CommonStorageOptions() }, storageName, null, new CopyFileResultHandler(), typeof(GuidSoapResult));
            }

            if (fNoStorageCopyFile || (result.ErrorMessage != null && result.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/CopyFile.")))
            {
                fNoStorageCopyFile = true;
                result = CallSoapServiceStorageMethod(METHOD_COPY_FILE, oldPath, new object[] { newPath }, storageName, null, new MoveFileResultHandler().HandleResult);
            }

            var ret = result as GuidSoapResult ?? new GuidSoapResult(result);
            return ret;
        }

        /// <summary>
        /// Copies several files from one folder to another on the same storage; both folders are
        /// expanded to full paths, while the file names are sent as given.
        /// </summary>
        public StringSoapResult CopyFiles(string[] files, string sourcePath, string destPath, string storageName)
        {
            this.LogI("sourcePath - {0}, destPath - {1}, files - {2}, storageName - {3}", sourcePath, destPath, String.Join(";", files), storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string sourceFullPath = GetStoragePath(sourcePath, storInfo);
            string destFullPath = GetStoragePath(destPath, storInfo);

            return (StringSoapResult)CallSoapServiceForSpecificResult(METHOD_COPY_FILES, new object[] { files, sourceFullPath, destFullPath }, storageName, null, new MoveFileResultHandler(), typeof(StringSoapResult));
        }

        /// <summary>
        /// Same as CopyFiles, but sent as MoveFiles.
        /// </summary>
        public StringSoapResult MoveFiles(string[] files, string sourcePath, string destPath, string storageName)
        {
            this.LogI("sourcePath - {0}, destPath - {1}, files - {2}, storageName - {3}", sourcePath, destPath, String.Join(";", files), storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string sourceFullPath = GetStoragePath(sourcePath, storInfo);
            string destFullPath = GetStoragePath(destPath, storInfo);

            return (StringSoapResult)CallSoapServiceForSpecificResult(METHOD_MOVE_FILES, new object[] { files, sourceFullPath, destFullPath }, storageName, null, new MoveFileResultHandler(), typeof(StringSoapResult));
        }

        public Task<DeleteSoapResult> Delete(string driveName, string relPath, bool confirmed)
        {
            return Task.Run(() => DeleteFile(relPath, confirmed, driveName));
        }

        public DeleteSoapResult DeleteFile(string path, bool confirmed, string storageName)
        {
            return (DeleteSoapResult)CallSoapServiceStorageMethod(METHOD_STORAGE_DELETE_FILE, path, new object[] { new DeleteOptions { Confirmed = confirmed } }, storageName, null, new DeleteFileResultHandler().HandleResult);
        }

        public Task<GetFileHashSoapResult> GetFileHash(string driveName, string relPath, int partSize, long fileSize, bool tempFile)
        {
            return Task.Run(() => GetFileHash(relPath, partSize, fileSize, tempFile, driveName));
        }

        /// <summary>
        /// The request parameters are built from fileSize, and their Timeout is logged. The path is
        /// expanded before the call.
        /// </summary>
        public GetFileHashSoapResult GetFileHash(string relPath, int partSize, long fileSize, bool tempFile, string storageName)
        {
            this.LogI("path - {0}, partSize - {1}, fileSize - {2}, temp - {3}, storageName - {4}", relPath, partSize, fileSize, tempFile, storageName);

            GetFileHashRequestParameters reqParams = new GetFileHashRequestParameters(fileSize);
            this.LogI("Timeout - {0}ms", reqParams.Timeout);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string storFullPath = GetStoragePath(relPath, storInfo);

            return (GetFileHashSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_FILE_HASH, new object[] { storFullPath, partSize, tempFile }, storageName, reqParams, new GetFileHashResultHandler(), typeof(GetFileHashSoapResult));
        }

        public Task<StringSoapResult> CancelPartialUpload(string driveName, string relPath)
        {
            return Task.Run(() => _CancelPartialUpload(relPath, driveName));
        }

        /// <summary>
        /// Legacy cancel by path, through the token-and-path call; no result handler is given, so
        /// StorageMethodResultHandler is used.
        /// </summary>
        public StringSoapResult _CancelPartialUpload(string relPath, string storageName)
        {
            return CallSoapServiceStorageMethod(METHOD_CANCEL_PARTIAL_UPLOAD, relPath, null, storageName, null, null);
        }

        public Task<FinishPartialUploadSoapResult> FinishPartialUpload(string driveName, string relPath, int partSize, long fileSize, IEnumerable<Tuple<int, string>> md5hashes, DateTime lastModTime, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories)
        {
            return Task.Run(() => _FinishPartialUpload(relPath, partSize, fileSize, md5hashes, lastModTime, driveName, documentTags, clearTagCategories));
        }

        public FinishPartialUploadSoapResult _FinishPartialUpload(string relPath, int partSize, long fileSize, IEnumerable<Tuple<int, string>> md5hashes, DateTime lastModTime, string storageName, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories)
        {
            return this.FinishPartialUpload(relPath, partSize, fileSize, md5hashes, lastModTime, storageName, documentTags, clearTagCategories, null, null);
        }

        /// <summary>
        /// Finishes a chunked upload with Storage.FinishPartialUpload, or with the legacy
        /// FinishPartialUpload when the storage method is missing. Only the hash strings of
        /// md5hashes are sent to the newer method, with the modification time as a Unix timestamp.
        /// isDelta and isFileSignature count as true only when they are true, so null means false.
        /// </summary>
        public FinishPartialUploadSoapResult FinishPartialUpload(string relPath, int partSize, long fileSize, IEnumerable<Tuple<int, string>> md5hashes, DateTime lastModTime, string storageName, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories, bool? isDelta, bool? isFileSignature)
        {
            this.LogI("path - {0}, partSize - {1}, fileSize - {2}, md5hashes count - {3}, lastModTime - {4}, storageName - {5}", relPath, partSize, fileSize, md5hashes.Count(), lastModTime, storageName);

            GetFileHashRequestParameters reqParams = new GetFileHashRequestParameters(fileSize);
            this.LogI("Timeout - {0}ms", reqParams.Timeout);

            if (!fNoStorageFinishPartialUpload)
            {
                try
                {
                    return (FinishPartialUploadSoapResult)CallSoapServiceStorageMethod(METHOD_STORAGE_FINISH_PARTIAL_UPLOAD, relPath, new object[] {
                        new DorviVio.Windows.Common.EsStorage.FinishPartialUploadOptions
                        {
                            PartSize = partSize,
                            MD5 = md5hashes.Select(h => h.Item2).ToArray(),
                            LastModificationUnixTime = DateTimeUtil.DateTimeToUnixTimestamp(lastModTime),
                            ClearTagCategories = clearTagCategories != null ? clearTagCategories.ToArray() : null,
                            DocumentTags = documentTags != null ? documentTags.ToArray() : null,
                            IsDelta = true == isDelta,
                            IsFileSignature = true == isFileSignature
                        } }, storageName, reqParams, result =>
                        {
                            // Maps the storage result and parses OperationGuid when it is a valid
                            // Guid; otherwise OperationId stays Guid.Empty. Any other result type
                            // becomes a call error.
                            if (result is DorviVio.Windows.Common.EsStorage.FinishPartialUploadResult)
                            {
                                DorviVio.Windows.Common.EsStorage.FinishPartialUploadResult osr = (DorviVio.Windows.Common.EsStorage.FinishPartialUploadResult)result;
                                var ret = new FinishPartialUploadSoapResult
                                {
                                    ErrorCode = osr.ResultCode,
                                    ErrorMessage = osr.ErrorMessage,
                                    ErrorDetails = osr.ErrorDetails,
                                    Result = osr.Result.ToString(),
                                    OperationId = Guid.Empty,
                                };
                                Guid operationId;
                                if(    osr.OperationGuid != null
                                    && Guid.TryParse(osr.OperationGuid, out operationId) == true)
                                {
                                    ret.OperationId = operationId;
                                }
                                return ret;
                            }
                            return new FinishPartialUploadSoapResult
                            {
                                ErrorCode = EXCEPTION_CODE_CALL_SOAP_ERROR,
                                ErrorMessage = "Internet disconnect, try again later.",
                            };
                        });
                }
                catch (DorviVio.Windows.Common.Exceptions.SoapHandlerException sshEx)
                {
                    // Only a 404, InvalidOperationException or unrecognized-SOAPAction network
                    // error marks the storage method missing and moves on to the legacy call; any
                    // other error is thrown again.
                    fNoStorageFinishPartialUpload = sshEx.ErrorCode == EXCEPTION_CODE_NETWORK_ERROR && sshEx.ErrorMessage != null && (sshEx.ErrorMessage.Contains("404: Not Found") || sshEx.ErrorMessage.StartsWith("InvalidOperationException:") || sshEx.ErrorMessage.Contains(@"Server did not recognize the value of HTTP Header SOAPAction: http://tempuri.org/FinishPartialUpload."));
                    if (!fNoStorageFinishPartialUpload)
                    {
                        throw sshEx;
                    }
                }
            }

            // The legacy call gets the part size and the whole hash list as extra arguments after
            // the token and path.
            return (FinishPartialUploadSoapResult)CallSoapServiceStorageMethod(METHOD_FINISH_PARTIAL_UPLOAD, relPath, new object[] { partSize, md5hashes }, storageName, reqParams, null);
        }

        public Task<GetFileInfoSoapResult> CheckOutFile(string driveName, string relPath)
        {
            return Task.Run(() => _CheckOutFile(relPath, driveName));
        }

        /// <summary>
        /// The path is expanded and sent in the options; the token is added to the same options
        /// object.
        /// </summary>
        public GetFileInfoSoapResult _CheckOutFile(string relPath, string storageName)
        {
            this.LogI("path - {0}, storageName - {1}", relPath, storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string storFullPath = GetStoragePath(relPath, storInfo);

            DorviVio.Windows.Common.EsStorage.CheckOutFileOptions storageOptions = new DorviVio.Windows.Common.EsStorage.CheckOutFileOptions
            {
                Path = storFullPath,
            };

            return (GetFileInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_CHECK_OUT, new object[] { storageOptions }, storageName, null, new GetFileInfoResultHandler(), typeof(GetFileInfoSoapResult));
        }

        public Task<GetFileInfoSoapResult> CheckInFile(string driveName, string path, string notes, bool retainCheckout)
        {
            return Task.Run(() => _CheckInFile(path, notes, retainCheckout, driveName));
        }

        /// <summary>
        /// Check-in sends notes and whether to keep the file checked out.
        /// </summary>
        public GetFileInfoSoapResult _CheckInFile(string relPath, string notes, bool retainCheckout, string storageName)
        {
            this.LogI("path - {0}, storageName - {1}", relPath, storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string storFullPath = GetStoragePath(relPath, storInfo);

            DorviVio.Windows.Common.EsStorage.CheckInFileOptions storageOptions = new DorviVio.Windows.Common.EsStorage.CheckInFileOptions
            {
                Path = storFullPath,
                Notes = notes,
                RetainCheckOut = retainCheckout,
            };

            return (GetFileInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_CHECK_IN, new object[] { storageOptions }, storageName, null, new GetFileInfoResultHandler(), typeof(GetFileInfoSoapResult));
        }

        public Task<GetFileInfoSoapResult> UndoCheckOutFile(string driveName, string relPath)
        {
            return Task.Run(() => _UndoCheckOutFile(relPath, driveName));
        }

        public GetFileInfoSoapResult _UndoCheckOutFile(string relPath, string storageName)
        {
            this.LogI("path - {0}, storageName - {1}", relPath, storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            string storFullPath = GetStoragePath(relPath, storInfo);

            DorviVio.Windows.Common.EsStorage.UndoCheckOutFileOptions storageOptions = new DorviVio.Windows.Common.EsStorage.UndoCheckOutFileOptions
            {
                Path = storFullPath,
            };

            GetFileInfoSoapResult result = (GetFileInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_UNDO_CHECK_OUT, new object[] { storageOptions }, storageName, null, new GetFileInfoResultHandler(), typeof(GetFileInfoSoapResult));
            return result;
        }

        /// <summary>
        /// Expands every path before asking for thumbnail info; relPath must not be null, since it
        /// is joined for the log first.
        /// </summary>
        public StorageGetThumbnailInfoSoapResult GetThumbnailInfo(string[] relPath, string storageName)
        {
            this.LogI("path - {0}, storageName - {1}", String.Join(";", relPath), storageName);

            StorageInfo storInfo = GetStorageInfo(storageName);
            List<string> storFullPath = relPath.ToList().ConvertAll(p => GetStoragePath(p, storInfo));

            DorviVio.Windows.Common.EsStorage.GetThumbnailInfoOptions storageOptions = new DorviVio.Windows.Common.EsStorage.GetThumbnailInfoOptions
            {
                FileUrls = storFullPath.ToArray(),
            };

            return (StorageGetThumbnailInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_GET_THUMBNAIL_INFO, new object[] { storageOptions }, storageName, null, new StorageGetThumbnailInfoResultHandler(), typeof(StorageGetThumbnailInfoSoapResult));
        }

        /// <summary>
        /// The storage lookup and path expansion run on the calling thread; only the SOAP call runs
        /// in the task.
        /// </summary>
        public Task<GetVersionsSoapResult> GetVersions(string storageName, string relPath)
        {
            StorageInfo storInfo = GetStorageInfo(storageName);
            string srvPath = GetStoragePath(relPath, storInfo);

            return Task.Run(() => (GetVersionsSoapResult)CallSoapServiceForSpecificResult(METHOD_GET_VERSIONS, new object[] { srvPath }, storageName, null, new GetVersionsResultHandler(), typeof(GetVersionsSoapResult)));
        }

        /// <summary>
        /// Maps SwitchToVersion's result to yes/no, using IsSuccess as the answer.
        /// </summary>
        public Task<YesNoSoapResult> RestoreVersion(string driveName, string relPath, string versionNo)
        {
            return Task.Run(() =>
            {
                StringSoapResult result = SwitchToVersion(relPath, versionNo, driveName);
                return new YesNoSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorMessage = result.ErrorMessage,
                    ErrorDetails = result.ErrorDetails,
                    Result = result.IsSuccess,
                };
            });
        }

        public StringSoapResult SwitchToVersion(string relPath, string version, string storageName)
        {
            return CallSoapServiceStorageMethod(METHOD_SWITCH_TO_VERSION, relPath, new object[] { version }, storageName, null, null);
        }

        /// <summary>
        /// Asks for drive usage info; RecalculateUsage asks the server to recount usage instead of
        /// using its stored values.
        /// </summary>
        public GetDriveInfoSoapResult GetDriveInfo(bool isRecalculate, string storageName)
        {
            return (GetDriveInfoSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_GET_DRIVE_INFO,
                new object[] { new DorviVio.Windows.Common.EsStorage.GetDriveInfoOptions { RecalculateUsage = isRecalculate } },
                storageName, null,
                new GetDriveInfoResultHandler(), typeof(GetDriveInfoSoapResult));
        }

        /// <summary>
        /// Shared paths are read through the share handler.
        /// </summary>
        public Task<GetSharedPathSoapResult> GetSharedPath(Guid sharedPathId)
        {
            return Task.Run(() => fShareSoapHandler.GetSharedPath(sharedPathId));
        }

        public Task<CreateSharedPathSoapResult> CreateSharedPath(string driveName, string relPath)
        {
            return Task.Run(() => _CreateSharedPath(relPath, driveName));
        }

        public CreateSharedPathSoapResult _CreateSharedPath(string path, string storageName)
        {
            return (CreateSharedPathSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_CREATE_SHARED_PATH,
                new object[] { new CreateSharedPathOptions { Path = path } },
                storageName, null,
                new CreateSharedPathResultHandler(), typeof(CreateSharedPathSoapResult));
        }

        public Task<YesNoSoapResult> CopyItemsFromShared(string driveName, string relPath, IEnumerable<CopySharedFileInfo> items)
        {
            return Task.Run(() =>
            {
                GuidSoapResult result = _CopyItemsFromShared(driveName, relPath, items);
                return new YesNoSoapResult
                {
                    ErrorCode = result.ErrorCode,
                    ErrorDetails = result.ErrorMessage,
                    ErrorMessage = result.ErrorMessage,
                    OperationId = result.Result,
                    Result = true,
                };
            });
        }

        /// <summary>
        /// items is enumerated into an array, so a null items value fails here.
        /// </summary>
        public GuidSoapResult _CopyItemsFromShared(string storageName, string path, IEnumerable<CopySharedFileInfo> items)
        {
            var options = new DorviVio.Windows.Common.EsStorage.CopyItemsFromSharedOptions { Items = items.ToArray(), Path = path };
            return (GuidSoapResult)CallSoapServiceForSpecificResult(METHOD_STORAGE_COPY_ITEMS_FROM_SHARED,
                new object[] { options },
                storageName, null,
                new CopyItemsFromSharedResultHandler(), typeof(GuidSoapResult));
        }

        /// <summary>
        /// Completes with a new, empty GetFileInfoSoapResult; the stream and other arguments are
        /// not read.
        /// </summary>
        public async Task<GetFileInfoSoapResult> UploadFile(string driveName, string relPath, Stream fileStream, DateTime lastModTime, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories, long fileSize)
        {
            return new GetFileInfoSoapResult();
        }

        /// <summary>
        /// Part uploads are refused with a faulted task carrying NotSupportedException.
        /// </summary>
        public Task<SoapResult<Tuple<int, string>>> UploadFilePart(string driveName, string relPath, Stream fileStream, int partSize, long rangeFrom, long rangeTo, long fileSize)
        {
            return Task.FromException<SoapResult<Tuple<int, string>>>(new NotSupportedException("UploadFilePart is not supported for v12!"));
        }
    }
}
