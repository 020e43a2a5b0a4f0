using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DorviVio.Desktop.ApiClient.Interface;
using DorviVio.Desktop.ApiClient.Model.Auth;
using DorviVio.Desktop.ApiClient.Model.User;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using GalaSoft.MvvmLight.Messaging;
using DrivePolicy = DorviVio.Windows.Common.Provision.DrivePolicy;
using RequestForFileUpload = DorviVio.Windows.Common.Provision.RequestForFileUpload;
using UserStorageProperties = DorviVio.Windows.Common.Provision.UserStorageProperties;
using ExternalRecipient = DorviVio.Windows.Common.EsShare.ExternalRecipient;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;
using GetDocumentTagsResult = DorviVio.Desktop.ApiClient.OpenApi.Client.GetDocumentTagsResult;
using YesNoResult = DorviVio.Desktop.ApiClient.OpenApi.Client.YesNoResult;

namespace DorviVio.Windows.Common.Soap13
{
    /// <summary>
    /// One object serves five API interfaces, so callers holding any of them reach the same client
    /// and drives provider. Most methods make one server call; GetDefaultSettings makes two reads
    /// and UpdateFileRequest can make an update call and then a delete call.
    /// </summary>
    public class ShareSoapHandler : IUserApi, IShareApi, IFileRequestApi, IManageApi, IAuthApi
    {
        /// <summary>
        /// Generated OpenApi client behind most share, file request, managed folder, tag and OAuth
        /// config calls. Its responses carry ResultCode, ErrorMessage and Details, which the
        /// hand-built results copy into their error fields.
        /// </summary>
        private readonly DorviVio.Desktop.ApiClient.OpenApi.Client.ApiClient _apiClient;        
        /// <summary>
        /// Used only by GetAccountStatus and GetDefaultSettings, for the user profile, the drive
        /// list and the server settings.
        /// </summary>
        private readonly IUserApiClient _userApiClient;
        /// <summary>
        /// Used only for the two OAuth steps, GetOAuthLogin and CompleteOAuthLogin.
        /// </summary>
        private readonly IAuthApiClient _authApiClient;
        private readonly IApiConnectionStatusProvider _apiConnectionStatusProvider;
        private readonly ICredentialsStore _credentialsStore;
        /// <summary>
        /// GetDefaultSettings publishes the finished policy through this messenger as a
        /// PolicyLoadedMessage.
        /// </summary>
        private readonly IMessenger _messenger;
        /// <summary>
        /// Maps drive names to ids for path-based calls, and item DriveIds to drive records whose
        /// DriveId, Name, Url and access feed links and drive info.
        /// </summary>
        private readonly Interfaces.IApiDrivesProvider _apiDrivesProvider;

        /// <summary>
        /// Only stores the dependencies. No call is made here, so the first network traffic happens
        /// when a method is invoked.
        /// </summary>
        public ShareSoapHandler(IUserApiClient userApiClient,
            IAuthApiClient authApiClient,
            IApiConnectionStatusProvider apiConnectionStatusProvider,
            ICredentialsStore credentialsStore,
            DorviVio.Desktop.ApiClient.OpenApi.Client.ApiClient apiClient,
            IMessenger messenger,
            Interfaces.IApiDrivesProvider apiDrivesProvider)            
        {
            _userApiClient = userApiClient;
            _authApiClient = authApiClient;
            _apiConnectionStatusProvider = apiConnectionStatusProvider;
            _credentialsStore = credentialsStore;
            _apiClient = apiClient;
            _messenger = messenger;
            _apiDrivesProvider = apiDrivesProvider;
        }

        /// <summary>
        /// Calls the sign-out endpoint and copies its boolean Result into a YesNoSoapResult inside
        /// the GetSoapResult callback.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> Singout()
        {
            var soRes = await _apiClient.UserLoginSignOutAsync();
            return soRes.GetSoapResult<SoapResults.YesNoSoapResult>(
                (result) =>
                {
                    result.Result = soRes.Result;
                });
        }

        /// <summary>
        /// Builds the account status from the user profile alone. Error fields are left unset
        /// because the result is constructed directly instead of through GetSoapResult.
        /// </summary>
        public async Task<GetAccountStatusSoapResult> GetAccountStatus()
        {
            var userProfile = await _userApiClient.GetUserProfile();
            // The status ladder checks Normal, PasswordExpired, MustChangePassword, Disabled and
            // Locked in turn. Any other status falls through to SS_SUCCESS_LOGIN, the same as
            // Normal. For example, PasswordExpired gives SS_ERROR_PASSWORD_EXPIRED, while the
            // expiry days and enabled flag are copied whatever the status is.
            return new GetAccountStatusSoapResult
            {
                Result = new ShareAccountStatus
                {
                    LoginStatus = userProfile.Status == SettingsProfileStatus.Normal ? Soap.ShareLoginStatus.SS_SUCCESS_LOGIN :
                    userProfile.Status == SettingsProfileStatus.PasswordExpired ? Soap.ShareLoginStatus.SS_ERROR_PASSWORD_EXPIRED :
                    userProfile.Status == SettingsProfileStatus.MustChangePassword ? Soap.ShareLoginStatus.SS_ERROR_MUST_CHANGE_PASSWORD :
                    userProfile.Status == SettingsProfileStatus.Disabled ? Soap.ShareLoginStatus.SS_ERROR_ACCOUNT_DISABLED :
                    userProfile.Status == SettingsProfileStatus.Locked ? Soap.ShareLoginStatus.SS_ERROR_ACCOUNT_LOCKED :
                    Soap.ShareLoginStatus.SS_SUCCESS_LOGIN,
                    ExpireDays = userProfile.PasswordExpirationDays,
                    IsExpireEnabled = userProfile.IsPasswordExpirationEnabled
                },
            };
        }

        /// <summary>
        /// Builds a default Policy from the user's drives and server settings, with one Storage per
        /// drive carrying that drive's own DrivePolicy. It then broadcasts the policy before
        /// returning it.
        /// </summary>
        public async Task<Policy> GetDefaultSettings()
        {
            // Drives and settings are awaited one after the other. Both must be loaded before the
            // policy object can be built, because settings also feed per-drive fields such as
            // VersioningSupported.
            var drives = await _userApiClient.GetDrives();
            var settings = await _userApiClient.GetSettings();
            // The category list is converted twice, once for Settings.DriveCategories and once for
            // the top-level DriveCategories, so the two are separate list instances.
            // ShareFROTPLabel falls back to the file-request OTP label when the share label is
            // null. The TLS ladder maps TLS10 and Auto directly and turns every other value into
            // TLS12. Settings.DesktopSync starts false here and is recomputed after the drive
            // loop.
            var policy = new Policy
            {
                DorviVio = new Provision.DorviVio
                {
                    URL = new Url
                    {
                        Editable = true
                    }
                },
                Name = "",
                Type = PolicyType.Default,
                Settings = new Provision.Settings
                {
                    DesktopSync = false,
                    DocumentTagsConfigured = settings.Features.IsDocumentTagsConfigured,
                    DownloadConfirmation = settings.Features.IsDownloadConfirmationEnabled,
                    DriveCategories = settings.DriveCategories.Categories.ToList().ConvertAll(c => new Provision.DriveCategory { Id = c.Id, Color = c.Color }),
                    EnableCheckOut = settings.Storage.IsFileCheckOutEnabled,
                    EnableFileVersions = settings.Storage.IsFileVersionsEnabled,
                    EnableSMS = true,
                    HomingDays = settings.System.HomingDays,
                    MaxDuration = 0,
                    NewDocuments = settings.NewDocuments.Documents.ToList().ConvertAll(d => new Provision.NewDocument
                    {
                        Title = d.Title,
                        Key = d.Key,
                        Extension = d.Extension,
                        NameTemplate = d.NameTemplate
                    }),
                    RequestForFileUpload = new RequestForFileUpload(),
                    ShareFROTPLabel = settings.Share.OtpLabel ?? settings.FileRequest.OtpLabel,
                    ShareTermsAndConditions = settings.Share.TermsAndConditions,
                    TLSProtocolForClientApps = settings.Connection.TlsProtocol == SettingsTlsProtocol.TLS10 ? TLSProtocolForClientAppsType.TLS10 :
                        settings.Connection.TlsProtocol == SettingsTlsProtocol.Auto ? TLSProtocolForClientAppsType.Auto :
                        TLSProtocolForClientAppsType.TLS12,
                    UploadFileNotification = new UploadFileNotification(),
                    Storages = new SettingsStorages
                    {
                        Editable = true
                    },
                    SupportedStorages = new List<StorageProp>(),
                },
                DriveCategories = settings.DriveCategories.Categories.ToList().ConvertAll(c => new Provision.DriveCategory { Id = c.Id, Color = c.Color }),
                Storages = new List<Storage>()
            };
            // Each drive becomes one Storage. new Guid(drive.Id) throws FormatException if the id
            // text is not a GUID, which aborts the whole policy build.
            foreach (var drive in drives)
            {
                // Permissions are mapped one by one, and any value not in the ladder becomes
                // Viewer. Access takes the highest of Owner, Delete (Author), Write (Contributor)
                // and Read (Reader), else Viewer. For example, [Read, Delete] gives Author, and
                // [Edit] alone gives Viewer, where GetStorageAccess would give NoAccess. For both
                // share and file-request notifications, Off maps to DoNotSend, Summary to
                // SendOneTime and anything else to AlwaysSend. ShareFolder is true when either
                // internal or external managed sharing is enabled.
                policy.Storages.Add(new Storage
                {
                    Id = drive.DriveId,
                    DriveId = new Guid(drive.Id),
                    Name = drive.Name,
                    Path = "",
                    Type = StorageType.Unknown,
                    Permissions = drive.Permissions.ToList().ConvertAll<StoragePermissionType>(
                        p => p == DrivePermissions.Edit? StoragePermissionType.Edit :
                        p == DrivePermissions.Download ? StoragePermissionType.Download :
                        p == DrivePermissions.Owner ? StoragePermissionType.Owner :
                        p == DrivePermissions.Delete ? StoragePermissionType.Delete :
                        p == DrivePermissions.Write ? StoragePermissionType.Write :
                        p == DrivePermissions.Read ? StoragePermissionType.Read :
                        StoragePermissionType.Viewer),
                    Access = drive.Permissions.Contains(DrivePermissions.Owner) ? Provision.StorageAccess.Owner :
                        drive.Permissions.Contains(DrivePermissions.Delete) ? Provision.StorageAccess.Author :
                        drive.Permissions.Contains(DrivePermissions.Write) ? Provision.StorageAccess.Contributor :
                        drive.Permissions.Contains(DrivePermissions.Read) ? Provision.StorageAccess.Reader :
                        Provision.StorageAccess.Viewer,
                    RecycleBinSupported = drive.IsRecycleBinEnabled,
                    DeltaSyncSupported = drive.Properties.IsDeltaSyncSupported,
                    UserPersonal = drive.Type == DriveType.Personal,
                    VersioningSupported = settings.Storage.IsFileVersionsEnabled,
                    CheckOutSupported = settings.Storage.IsFileCheckOutEnabled,
                    UserStorageProperties = drive.GroupProperties == null ? null : new UserStorageProperties
                    {
                        CategoryId = drive.GroupProperties.CategoryId,
                        OrderValue = drive.GroupProperties.OrderValue,
                        IsPinned = drive.GroupProperties.IsPinned,
                        IsHidden = drive.GroupProperties.IsHidden
                    },
                    StorageProperties = new StorageProperties
                    {
                        IsSupportPartialUpload = drive.Properties.IsSupportPartialUpload,
                        DefaultPartSize = drive.Properties.DefaultPartSize,
                        MaxPartSize = drive.Properties.MaxPartSize,
                        MinPartSize = drive.Properties.MinPartSize,
                        IsDeltaSyncSupported = drive.Properties.IsDeltaSyncSupported
                    },
                    BackgroundOperationsRequired = true,
                    CanShare = true,
                    DeltaSyncSizeLimit = 0,
                    SyncInterval = new SyncInterval
                    {
                        Desktop = 0,
                        Mobile = 0
                    },
                    UserBackup = false,
                    DrivePolicy = new DrivePolicy
                    {
                        DesktopSync = drive.Policy.DesktopApp.IsSyncEnabled,
                        EnableSMS = drive.Policy.System.IsOtpEnabled,
                        DefaultShareDuration = drive.Policy.Share.DefaultDuration,
                        DefaultShareFolderDuration = drive.Policy.Manage.DefaultDuration,
                        ExpireRequired = drive.Policy.Share.IsExpireRequired,
                        InternalSharing = drive.Policy.Share.IsInternalEnabled,
                        ExternalSharing = drive.Policy.Share.IsExternalEnabled,
                        Notifications = drive.Policy.Share.NotificationsDefault == DriveSharePolicyNotificationsDefault.Off? PolicyNotificationState.DoNotSend :
                        drive.Policy.Share.NotificationsDefault == DriveSharePolicyNotificationsDefault.Summary? PolicyNotificationState.SendOneTime : PolicyNotificationState.AlwaysSend,
                        OTPRequired = drive.Policy.Share.IsOtpRequired,
                        OTPFormats = new List<Provision.OtpFormat>(),
                        ExternalShareDownloadAttempts = drive.Policy.Share.DownloadAttempts,
                        UploadRequests = drive.Policy.FileRequest.IsEnabled,
                        RequestForFileUpload = new Provision.RequestForFileUpload
                        {
                            DefaultURDuration = drive.Policy.FileRequest.DefaultDuration,
                            ExpireRequired = drive.Policy.FileRequest.IsExpireRequired,
                            FileExtensionRequired = drive.Policy.FileRequest.IsFileExtensionsRequired,
                            FileExtensions = drive.Policy.FileRequest.FileExtensions,
                            FileSize = drive.Policy.FileRequest.FileSize,
                            FileSizeMeasure = "",
                            FileSizeRequired = drive.Policy.FileRequest.IsFileSizeRequired,
                            Notifications = drive.Policy.FileRequest.NotificationsDefault == DriveUploadRequestPolicyNotificationsDefault.Off ? PolicyNotificationState.DoNotSend :
                        drive.Policy.FileRequest.NotificationsDefault == DriveUploadRequestPolicyNotificationsDefault.Summary ? PolicyNotificationState.SendOneTime : PolicyNotificationState.AlwaysSend,
                            NumberOfUpload = drive.Policy.FileRequest.UploadAttempts,
                            NumberOfUploadRequired = drive.Policy.FileRequest.IsUploadAttemptsRequired,
                            OtpRequired = drive.Policy.FileRequest.IsOtpRequired,
                            WhiteList = drive.Policy.FileRequest.IsFileExtensionsWhiteList
                        },
                        ShareFolder = drive.Policy.Manage.IsInternalEnabled || drive.Policy.Manage.IsExternalEnabled,
                        ShareFolderAutoDeleteEnabled = false,
                        ShareFolderExpireRequired = drive.Policy.Manage.IsExpireRequired,
                        ShareFolderExternal = drive.Policy.Manage.IsExternalEnabled,
                        ShareFolderFileExtensions = drive.Policy.Manage.FileExtensions,
                        ShareFolderFileExtensionsWhiteList = drive.Policy.Manage.IsFileExtensionsWhiteList,
                        ShareFolderFileSizeLimit = drive.Policy.Manage.FileSize,
                        ShareFolderOTPRequired = drive.Policy.Manage.IsOtpRequired,
                        TrackChanges = drive.Policy.TrackChanges.IsEnabled,
                        UploadRestrictionSize = drive.Policy.Upload.FileSize,
                        UploadRestrictionTypes = drive.Policy.Upload.FileExtensions
                    }
                });
            }

            // Must run after the loop: desktop sync is on for the policy when at least one drive
            // enables it. With no drives, Any returns false.
            policy.Settings.DesktopSync = policy.Storages.Any(d => d.DrivePolicy.DesktopSync);
            // Sent only after DesktopSync is final, so subscribers see the finished policy and not
            // the placeholder false.
            _messenger.Send(new PolicyLoadedMessage(policy));
            return policy;
        }

        public async Task<GetFileListSoapResult> GetSharedIn()
        {
            var foRes = await _apiClient.SharedInAsync();
            // Details, when present, are joined with newlines into one ErrorDetails string; null
            // Details leaves it null. Result is built from foRes.Result directly, not inside a
            // GetSoapResult callback.
            return new GetFileListSoapResult
            {
                ErrorCode = foRes.ResultCode,
                ErrorMessage = foRes.ErrorMessage,
                ErrorDetails = foRes.Details != null ? string.Join("\n", foRes.Details) : null,
                Result = foRes.Result.Select(item => new FilePropertyExtended(item)
                {
                    link = $"sharedin://{item.ShareId}"
                }).ToList()
            };
        }

        /// <summary>
        /// Lists the user's own shared-out items, attaching drive info and a drive-prefixed link to
        /// each.
        /// </summary>
        public async Task<GetFileListSoapResult> GetSharedOut()
        {
            var foRes = await _apiClient.SharedOutGetAsync();
            // Each item's drive is looked up per item, so a list of n items makes n provider
            // lookups.
            return new GetFileListSoapResult
            {
                ErrorCode = foRes.ResultCode,
                ErrorMessage = foRes.ErrorMessage,
                ErrorDetails = foRes.Details != null ? string.Join("\n", foRes.Details) : null,
                Result = foRes.Result.Select(item =>
                {
                    // GetDriveById throws for an unknown DriveId, so drive is never null here and
                    // the link's null check never takes its empty branch.
                    var drive = _apiDrivesProvider.GetDriveById(item.DriveId);
                    return new FilePropertyExtended(item)
                    {
                        DriveInfo = new EsShare.ESDriveInfo
                        {
                            Access = (EsShare.StorageAccess)drive.Access,
                            Id = drive.Id,
                            IsShared = drive.IsShared,
                            Name = drive.Name
                        },
                        link = (drive != null ? drive.DriveId + "://" : "") + item.Url
                    };
                }).ToList()
            };
        }

        /// <summary>
        /// Same mapping as GetSharedOut, but limited to one drive and folder. The drive name and
        /// relative path are converted to a drive id and server path first.
        /// </summary>
        public async Task<GetFileListSoapResult> GetSharedOutPath(string driveName, string relPath)
        {
            // GetDriveId resolves by name; its handling of an unknown name is up to the provider.
            var driveId = _apiDrivesProvider.GetDriveId(driveName);
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);

            // The filtered overload of SharedOutGetAsync takes the resolved drive id and server
            // path.
            var soRes = await _apiClient.SharedOutGetAsync(driveId, serverPath);
            // The item mapping runs inside the GetSoapResult callback, so it reads soRes.Result
            // only when that callback is invoked.
            return soRes.GetSoapResult<GetFileListSoapResult>(
                (result) => result.Result = soRes.Result.Select(item =>
                {
                    // Looked up per item, because a result can reference drives other than the one
                    // queried only if the server returns them; the link prefix always comes from
                    // the item's own DriveId.
                    var drive = _apiDrivesProvider.GetDriveById(item.DriveId);
                    return new FilePropertyExtended(item)
                    {
                        DriveInfo = new EsShare.ESDriveInfo
                        {
                            Access = (EsShare.StorageAccess)drive.Access,
                            Id = drive.Id,
                            IsShared = drive.IsShared,
                            Name = drive.Name
                        },
                        link = (drive != null ? drive.DriveId + "://" : "") + item.Url
                    };
                }).ToList());
        }

        /// <summary>
        /// Loads the file requests for one session. Each is wrapped with its drive name and a
        /// drive-prefixed path.
        /// </summary>
        public async Task<GetUploadRequestsSoapResult> GetFileRequest(string session)
        {
            var urRes = await _apiClient.UploadRequestsGetAsync(session);
            return urRes.GetSoapResult<GetUploadRequestsSoapResult>(
                (result) => result.Result = urRes.Result.Select(item =>
                {
                    // When GetDriveById yields null here, DriveName stays null through the ?.
                    // operator and Path is the bare Url without a prefix.
                    var drive = _apiDrivesProvider.GetDriveById(item.DriveId);
                    return new UploadRequestExtended(item)
                    {
                        DriveName = drive?.Name,
                        Path = (drive != null ? drive.DriveId + "://" : "") + item.Url
                    };
                }).ToList());
        }

        /// <summary>
        /// Loads all file requests. It passes a null session and true as the second argument, in
        /// contrast to GetFileRequest's session filter.
        /// </summary>
        public async Task<GetUploadRequestsSoapResult> GetFileRequests()
        {
            var foRes = await _apiClient.UploadRequestsGetAsync(null, true);
            // The result is hand-built like GetSharedIn, with newline-joined details.
            // ToList().ConvertAll materialises the list eagerly.
            return new GetUploadRequestsSoapResult
            {
                ErrorCode = foRes.ResultCode,
                ErrorMessage = foRes.ErrorMessage,
                ErrorDetails = foRes.Details != null ? string.Join("\n", foRes.Details) : null,
                Result = foRes.Result.ToList().ConvertAll(item =>
               {
                   // Same drive resolution as GetFileRequest: a null drive leaves DriveName null
                   // and Path unprefixed.
                   var drive = _apiDrivesProvider.GetDriveById(item.DriveId);
                   return new UploadRequestExtended(item)
                   {
                       DriveName = drive?.Name,
                       Path = (drive != null ? drive.DriveId + "://" : "") + item.Url
                   };
               })
            };
        }

        /// <summary>
        /// Lists the contents of a folder inside a share the user received. shareId selects the
        /// share and folderPath the folder within it.
        /// </summary>
        public async Task<GetFileListSoapResult> GetSharedInList(string folderPath, int shareId)
        {
            var frSilRes = await _apiClient.SharedInListAsync(shareId, folderPath);
            return new GetFileListSoapResult
            {
                ErrorCode = frSilRes.ResultCode,
                ErrorMessage = frSilRes.ErrorMessage,
                ErrorDetails = frSilRes.Details != null ? string.Join("\n", frSilRes.Details) : null,
                Result = frSilRes.Result.ToList().ConvertAll(item => new FilePropertyExtended(item)
                {
                    ShareId = shareId,
                    share_id = shareId.ToString(),
                    link = $"sharedin://{shareId}" + (string.IsNullOrEmpty(folderPath) ? "" : "/" + folderPath) + "/" + item.Name
                })
            };
        }

        /// <summary>
        /// Flattens managed (shared) folders into one SharedStorageExtended per folder and
        /// recipient pair. A folder with three recipients yields three entries, and a folder with
        /// none yields no entry at all.
        /// </summary>
        public async Task<GetSharedStoragesSoapResult> GetSharedStorages()
        {
            var mfRes = await _apiClient.ManagedFoldersAsync();

            // Error fields are copied up front, and Result is assigned only after the loop
            // finishes.
            var soRes = new GetSharedStoragesSoapResult { ErrorCode = mfRes.ResultCode, ErrorMessage = mfRes.ErrorMessage, ErrorDetails = mfRes.Details != null ? string.Join("\n", mfRes.Details) : null };
            var result = new List<SharedStorageExtended>();
            foreach (var item in mfRes.Result)
            {
                // The drive record supplies the root Url used for Location, the DriveId prefix and
                // the drive info.
                var drive = _apiDrivesProvider.GetDriveById(item.DriveId);
                var location = "";
                // Location is the parent folder path relative to the drive root, derived from the
                // folder Url.
                var f = item.Url;
                // Strips the folder's own name and any trailing slashes. For Url
                // "/Team/Docs/Reports" with Name "Reports", f becomes "/Team/Docs". If the Url
                // does not end with the name, f stays the full Url.
                if (f.EndsWith(item.Name))
                    f = f.Substring(0, f.Length - item.Name.Length).TrimEnd(new char[] { '/' });

                // Location is only set when the parent path is longer than the drive root. A
                // folder directly under the root therefore keeps an empty Location: for root
                // "/Team" and f "/Team", the lengths are equal.
                if (!string.IsNullOrEmpty(drive?.Url) && f.Length > drive.Url.Length)
                {
                    var l = drive.Url.Length;
                    // For a root of "/", one is subtracted from the cut so the leading slash
                    // survives. With f "/Docs", Substring(0) gives "/Docs". With root "/Team" and
                    // f "/Team/Docs", Substring(5) gives "/Docs".
                    if (drive.Url == "/")
                        l--;
                    location = f.Substring(l);
                }

                // Everything below is built per recipient. Tags and permissions therefore become
                // fresh arrays for each entry and are not shared between them.
                foreach (var recipient in item.Recipients)
                {
                    // Copies the folder's tags into a new DocumentTag array by index. It has the
                    // same content for every recipient of the folder.
                    var documentTags = new DocumentTag[item.Tags.Count()];
                    for (var i = 0; i < documentTags.Length; i++)
                    {
                        var tag = item.Tags.ElementAt(i);
                        documentTags[i] = new DocumentTag { CategoryId = tag.CategoryId, Id = tag.Id, Name = tag.Name };
                    }

                    // Maps the recipient's permissions by position.
                    var permissions = new StoragePermissionType[recipient.Permissions.Count()];
                    for (var i = 0; i < permissions.Length; i++)
                    {
                        var permission = recipient.Permissions.ElementAt(i);
                        // Edit, Delete, Read, Write and Owner map to their counterparts. Anything
                        // else, including Download, becomes Viewer.
                        permissions[i] = permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Edit? StoragePermissionType.Edit :
                            permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Delete ? StoragePermissionType.Delete :
                            permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Read ? StoragePermissionType.Read :
                            permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Write ? StoragePermissionType.Write :
                            permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Owner ? StoragePermissionType.Owner :
                            StoragePermissionType.Viewer;
                    }

                    // Ranks the mapped permissions into one access level, for example [Read,
                    // Write] gives Contributor.
                    var access = GetStorageAccess(permissions);

                    // RecipientType maps User, ExternalUser and Group, and any other type becomes
                    // ExternalGroup. CanShare is true only for Owner access. DriveInfo always gets
                    // Id -1. A null ExpireAt becomes DateTime.MinValue. File extensions are joined
                    // with commas, so ["pdf","docx"] gives "pdf,docx". CapacityUsed and
                    // CapacityUsedBytes both take the byte count, and DeltaSyncSizeLimit repeats
                    // FileSizeLimit.
                    result.Add(new SharedStorageExtended
                    {
                        DriveId = drive.DriveId,
                        IsUnderApproval = recipient.IsUnderApproval,
                        RecipientName = recipient.Name,
                        RecipientType = recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.User ? SharedStorageRecipientType.InternalUser : recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.ExternalUser ? SharedStorageRecipientType.ExternalUser : recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.Group ? SharedStorageRecipientType.Group : SharedStorageRecipientType.ExternalGroup,
                        SharedStorageId = recipient.PermissionId,
                        RecipientEmail = recipient.Email,
                        RecipientMobile = recipient.Mobile,
                        RecipientOTP = recipient.OtpType.ToString(),
                        OTPRequired = item.IsOTPEnabled,
                        Access = access,
                        Permissions = permissions,
                        BackgroundOperationsRequired = false,
                        AutoDelete = item.AutoDelete,
                        CalculatedAt = DateTime.MinValue,
                        CanShare = access == EsShare2.StorageAccess.Owner,
                        Capacity = item.Capacity,
                        CapacityUsed = item.CapacityUsedBytes,
                        CapacityUsedBytes = item.CapacityUsedBytes,
                        CheckOutSupported = false,
                        DeltaSyncSizeLimit = item.FileSizeLimit,
                        FileSizeLimit = item.FileSizeLimit,
                        DeltaSyncSupported = false,
                        DocumentTags = documentTags,
                        DriveInfo = new EsShare2.ESDriveInfo { Id = -1, IsShared = drive?.IsShared ?? false, Name = drive?.Name ?? "", Permissions = permissions, Access = access },
                        DrivePolicy = null,
                        ExpiryAt = item.ExpireAt?.DateTime ?? DateTime.MinValue,
                        FileExtensions = string.Join(",", item.FileExtensions),
                        FileExtensionsWhiteList = item.IsFileExtensionsWhiteList,
                        Location = location,
                        NoExpiry = item.NoExpiry,
                        RecipientId = recipient.Id,
                        SharedAt = item.SharedAt.DateTime,
                        StorageUrl = (drive != null ? drive.DriveId + "://" : "") + item.Url,
                        StorageName = item.Name
                    });
                }
            }
            // Assigned after the loop, so an empty server list gives an empty, non-null Result.
            soRes.Result = result;
            return soRes;
        }

        /// <summary>
        /// Same recipient flattening as GetSharedStorages, but for the single managed folder at one
        /// path. driveId is used as given, while relPath is converted to a server path.
        /// </summary>
        public async Task<GetSharedStoragesSoapResult> GetSharedStorageByPath(string driveId, string relPath)
        {
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);
            // The info endpoint returns one folder object, not a list.
            var mfRes = await _apiClient.ManagedFoldersInfoAsync(driveId, serverPath);

            // The result list is filled inside the GetSoapResult callback.
            return mfRes.GetSoapResult<GetSharedStoragesSoapResult>(
                (result) =>
                {
                    // The list is created before the null check so that a path with no managed
                    // folder returns an empty list, not null.
                    result.Result = new List<SharedStorageExtended>();
                    if (mfRes.Result == null)
                        return;

                    var item = mfRes.Result;
                    // The drive is resolved from the folder's own DriveId, not from the driveId
                    // argument.
                    var drive = _apiDrivesProvider.GetDriveById(item.DriveId);

                    // Location computation matches GetSharedStorages: strip the name, then cut off
                    // the drive root, keeping the leading slash when the root is "/".
                    var location = "";
                    var f = item.Url;
                    if (f.EndsWith(item.Name))
                        f = f.Substring(0, f.Length - item.Name.Length).TrimEnd(new char[] { '/' });

                    if (!string.IsNullOrEmpty(drive?.Url) && f.Length > drive.Url.Length)
                    {
                        var l = drive.Url.Length;
                        if (drive.Url == "/")
                            l--;

                        location = f.Substring(l);
                    }

                    // One entry per recipient, so a folder with no recipients leaves the list
                    // empty even when the folder exists.
                    foreach (var recipient in item.Recipients)
                    {
                        var documentTags = new DocumentTag[item.Tags.Count()];
                        for (var i = 0; i < documentTags.Length; i++)
                        {
                            var tag = item.Tags.ElementAt(i);
                            documentTags[i] = new DocumentTag { CategoryId = tag.CategoryId, Id = tag.Id, Name = tag.Name };
                        }

                        // The permission ladder is identical to GetSharedStorages: Download and
                        // any unlisted value become Viewer.
                        var permissions = new StoragePermissionType[recipient.Permissions.Count()];
                        for (var i = 0; i < permissions.Length; i++)
                        {
                            var permission = recipient.Permissions.ElementAt(i);
                            permissions[i] = permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Edit? StoragePermissionType.Edit :
                                permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Delete ? StoragePermissionType.Delete :
                                permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Read ? StoragePermissionType.Read :
                                permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Write ? StoragePermissionType.Write :
                                permission == DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Owner ? StoragePermissionType.Owner :
                                StoragePermissionType.Viewer;
                        }

                        // Access and CanShare derive from the same ranked permissions, so only
                        // Owner recipients can share.
                        var access = GetStorageAccess(permissions);

                        // Field mapping matches GetSharedStorages entry for entry, including the
                        // Id -1 drive info and the MinValue expiry for a null ExpireAt.
                        result.Result.Add(new SharedStorageExtended
                        {
                            DriveId = drive.DriveId,
                            IsUnderApproval = recipient.IsUnderApproval,
                            RecipientName = recipient.Name,
                            RecipientType = recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.User ? SharedStorageRecipientType.InternalUser : recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.ExternalUser ? SharedStorageRecipientType.ExternalUser : recipient.Type == DorviVio.Desktop.ApiClient.OpenApi.Client.RecipientModelType.Group ? SharedStorageRecipientType.Group : SharedStorageRecipientType.ExternalGroup,
                            SharedStorageId = recipient.PermissionId,
                            RecipientEmail = recipient.Email,
                            RecipientMobile = recipient.Mobile,
                            RecipientOTP = recipient.OtpType.ToString(),
                            OTPRequired = item.IsOTPEnabled,
                            Access = access,
                            Permissions = permissions,
                            BackgroundOperationsRequired = false,
                            AutoDelete = item.AutoDelete,
                            CalculatedAt = DateTime.MinValue,
                            CanShare = access == EsShare2.StorageAccess.Owner,
                            Capacity = item.Capacity,
                            CapacityUsed = item.CapacityUsedBytes,
                            CapacityUsedBytes = item.CapacityUsedBytes,
                            CheckOutSupported = false,
                            DeltaSyncSizeLimit = item.FileSizeLimit,
                            FileSizeLimit = item.FileSizeLimit,
                            DeltaSyncSupported = false,
                            DocumentTags = documentTags,
                            DriveInfo = new EsShare2.ESDriveInfo { Id = -1, IsShared = drive?.IsShared ?? false, Name = drive?.Name ?? "", Permissions = permissions, Access = access },
                            DrivePolicy = null,
                            ExpiryAt = item.ExpireAt?.DateTime ?? DateTime.MinValue,
                            FileExtensions = string.Join(",", item.FileExtensions),
                            FileExtensionsWhiteList = item.IsFileExtensionsWhiteList,
                            Location = location,
                            NoExpiry = item.NoExpiry,
                            RecipientId = recipient.Id,
                            SharedAt = item.SharedAt.DateTime,
                            StorageUrl = (drive != null ? drive.DriveId + "://" : "") + item.Url,
                            StorageName = item.Name
                        });
                    }
                });
        }

        /// <summary>
        /// Loads every tag category together with its tags.
        /// </summary>
        public async Task<SoapResult<IEnumerable<DocumentTagCategory>>> GetAllDocumentTags()
        {
            var adtRes = await _apiClient.TagsAsync();
            // The two-type GetSoapResult overload takes the projection's return value as the
            // result. Select is lazy, so the categories are built when the caller enumerates. A
            // null Tags collection gives TagsCount 0 and a null Tags array. Every tag is marked
            // IsActive regardless of server data.
            return adtRes.GetSoapResult<IEnumerable<DocumentTagCategory>, GetDocumentTagsResult>(result => adtRes.Result.Select(c => new DocumentTagCategory
            {
                Id = c.Id,
                Name = c.Name,
                Description = c.Description,
                IsMandatory = c.IsMandatory,
                TagsCount = c.Tags?.Count() ?? 0,
                Tags = c.Tags?.Select(t => new DocumentTag
                {
                    Id = t.Id,
                    CategoryId = t.CategoryId,
                    Name = t.Name,
                    IsDefault = t.IsDefault,
                    IsActive = true,
                }).ToArray()
            }));
        }

        /// <summary>
        /// Shares documents with recipients and returns the share URLs.
        /// </summary>
        public async Task<SoapResults.ShareExternalSoapResult> ShareItems(EsShare.ShareFileInfo[] documents,
            ShareRecipientInfo[] recipients, DateTime validityUtc, bool noExpiry, string subject, string message,
            bool isOtpRequired, bool isViewOnly, int numberOfDownloads, NotificationState notificationState,
            bool doNotSendEmail = false, string driveId = null, bool? isSharedDrive = null)
        {
            // Document URLs become server paths. A User recipient maps to ExternalUser or User by
            // IsExternal, and any other recipient maps to ExternalGroup or Group the same way.
            // DoNotSend and SendOneTime map directly, and any other notification state becomes
            // AlwaysSend. isViewOnly selects View mode, else Share. Recipients stay a lazy Select
            // until the model is serialised.
            var sif = new ShareItemsModel
            {
                Items = documents.Select(d => ApiDrivesProvider.GetServerPath(d.DocumentUrl)).ToArray(),
                Recipients = recipients.Select(r => new RecipientModel
                {
                    Id = r.UserId,
                    Email = r.Email,
                    Mobile = r.Mobile,
                    Name = r.Fullname,
                    Type = r.RecipientType == RecipientType.User ? (r.IsExternal ? RecipientModelType.ExternalUser : RecipientModelType.User) : (r.IsExternal ? RecipientModelType.ExternalGroup : RecipientModelType.Group)
                }),
                DriveId = driveId,
                ShareOptions = new NewShareOptionsModel
                {
                    ExpireDate = validityUtc,
                    IsOTPEnabled = isOtpRequired,
                    NoExpiry = noExpiry,
                    NotificationState = notificationState == NotificationState.DoNotSend ? DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.DoNotSend : notificationState == NotificationState.SendOneTime ? DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.SendOneTime : DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.AlwaysSend,
                    NumberOfDownload = numberOfDownloads,
                    ShareMode = isViewOnly ? NewShareOptionsModelShareMode.View : NewShareOptionsModelShareMode.Share,
                    Message = message,
                },
            };

            // A single call creates all shares for all documents and recipients.
            var sRes = await _apiClient.SharedShareAsync(sif);
            return sRes.GetSoapResult<ShareExternalSoapResult>(
                    (result) =>
                    {
                        // One URL per returned share model, in server order.
                        result.Links = sRes.Result.Select(sm => sm.Url).ToList();
                        // Links, SingleLinks and ESSingleLinks all reference the same list
                        // instance, so a change through one property shows in the other two.
                        result.SingleLinks = result.Links;
                        result.ESSingleLinks = result.Links;
                    });
        }

        /// <summary>
        /// Updates expiry, OTP, notification, download count and recipient details of existing
        /// shares, one update per ShareInfoToUpdate.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> UpdateShareItems(EsShare2.ShareInfoToUpdate[] shareInfos)
        {
            // A null NumberOfDownload is sent as -1. Of the recipient, only mobile and full name
            // are carried, and notifications use the same three-way mapping as ShareItems.
            var uMsi = new UpdateSharedItemsModel
            {
                Updates = shareInfos.Select(si => new UpdateShareOptionsModel
                {
                    ExpireDate = si.ExpireDate,
                    IsOTPEnabled = si.OtpRequired,
                    NoExpiry = si.NoExpiry,
                    NotificationState = si.Notifications == NotificationState.DoNotSend ? DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.DoNotSend : si.Notifications == NotificationState.SendOneTime ? DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.SendOneTime : DorviVio.Desktop.ApiClient.OpenApi.Client.ShareOptionsModelNotificationState.AlwaysSend,
                    NumberOfDownload = si.NumberOfDownload ?? -1,
                    ShareId = si.ShareId,
                    Recipient = new UpdateRecipientModel
                    {
                        Mobile = si.Recipient.Mobile,
                        Name = si.Recipient.Fullname,
                    }
                })
            };
            // All updates go in one request, and the boolean result is copied back.
            var usRes = await _apiClient.SharedUpdateAsync(uMsi);
            return usRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = usRes.Result);
        }

        /// <summary>
        /// Removes shares listed as a semicolon-separated id string.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> UnshareShareItems(string shareIDs, string shareGroupGuid)
        {
            // "12;15" becomes [12, 15]. The Select is lazy, so parsing happens when the model is
            // enumerated. An empty entry, as from a trailing ";", makes int.Parse throw
            // FormatException at that point.
            var uMsi = new UnshareItemsModel
            {
                SharedIds = shareIDs.Split(';').Select(s => int.Parse(s))
            };
            var usRes = await _apiClient.SharedUnshareAsync(uMsi);
            return usRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = usRes.Result);
        }

        /// <summary>
        /// Asks the server to resend notification emails for the given share ids and returns its
        /// yes/no answer.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> ShareResendEmails(int[] shareIds)
        {
            var rrRes = await _apiClient.SharedResendAsync(new ResendShareNotificationsModel { SharedIds = shareIds });
            return rrRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = rrRes.Result);
        }

        /// <summary>
        /// Searches share recipients on a drive. Each flag adds one recipient type to the filter
        /// list sent with the optional text query.
        /// </summary>
        public async Task<GetUsersToShareSoapResult> GetRecipients(string driveId, bool includeExternalUsers, bool includeInternalUsers = false, bool includeGroups = false, bool includeExternalGroups = false, string filterQuery = null)
        {
            // Built only from the flags, so with all four false an empty type list is sent and the
            // server decides what that returns.
            var lrt = new List<DorviVio.Desktop.ApiClient.OpenApi.Client.Anonymous>();
            if (includeExternalUsers)
                lrt.Add(DorviVio.Desktop.ApiClient.OpenApi.Client.Anonymous.ExternalUser);
            if (includeInternalUsers)
                lrt.Add(DorviVio.Desktop.ApiClient.OpenApi.Client.Anonymous.User);
            if (includeGroups)
                lrt.Add(DorviVio.Desktop.ApiClient.OpenApi.Client.Anonymous.Group);
            if (includeExternalGroups)
                lrt.Add(DorviVio.Desktop.ApiClient.OpenApi.Client.Anonymous.ExternalGroup);

            // The drive id, filter text and type list go to the server unchanged.
            var rRes = await _apiClient.RecipientsGetAsync(driveId, filterQuery, lrt);
            return rRes.GetSoapResult<GetUsersToShareSoapResult>((result) =>
            {
                // Username is filled from Name, like Fullname. The server Id lands in GroupId for
                // group types and in UserId for user types, with the other set to 0. IsExternal is
                // true for ExternalUser and ExternalGroup. An unrecognised type maps to
                // ExternalGroup.
                result.Result = rRes.Result.Select(r => new UserToShareExtended(new UserToShare())
                {
                    Email = r.Email,
                    Fullname = r.Name,
                    Username = r.Name,
                    Mobile = r.Mobile,
                    RecipientType = r.Type == RecipientModelType.User ? RecipientType.User : r.Type == RecipientModelType.ExternalUser ? RecipientType.ExternalUser : r.Type == RecipientModelType.Group ? RecipientType.Group : RecipientType.ExternalGroup,
                    GroupId = (r.Type == RecipientModelType.Group || r.Type == RecipientModelType.ExternalGroup) ? r.Id : 0,
                    UserId = (r.Type == RecipientModelType.User || r.Type == RecipientModelType.ExternalUser) ? r.Id : 0,
                    IsExternal = r.Type == RecipientModelType.ExternalUser || r.Type == RecipientModelType.ExternalGroup,
                }).ToList();
            });
        }

        /// <summary>
        /// Creates a file (upload) request for external recipients and returns the created folder
        /// URL.
        /// </summary>
        public async Task<SoapResults.CreateUploadRequestSoapResult> CreateFileRequest(string session, string driveId, ExternalRecipient[] extRecs,
            DateTime validity, bool noExpiry, long fileSize, string[] fileExt, int uploadNumber, bool isOtpRequired, 
            string subject, string message, NotificationState notificationState, bool isUseExistingSettings)
        {
            // A null fileExt array becomes an empty string, and otherwise extensions are
            // comma-joined, so ["pdf","png"] gives "pdf,png". Specific recipients become
            // ExternalUser and all others ExternalGroup. Notification states map three-way as
            // elsewhere.
            var frRs = new CreateUploadRequestModel
            {
                DriveId = driveId,
                ExpireAt = validity,
                FileExtensions = fileExt != null ? string.Join(",", fileExt) : "",
                FileSizeLimit = fileSize,
                IsOTPEnabled = isOtpRequired,
                Message = message,
                NoExpiry = noExpiry,
                NotificationState = notificationState == NotificationState.DoNotSend ? DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.DoNotSend : notificationState == NotificationState.SendOneTime ? DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.SendOneTime : DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.AlwaysSend,
                NumberOfUpload = uploadNumber,
                Session = session,
                Recipients = extRecs.Select(r => new RecipientModel
                {
                    Email = r.Email,
                    Mobile = r.Mobile,
                    Name = r.Fullname,
                    Type = r.RecipientType == EsShare.ShareRecipientType.Specific ? RecipientModelType.ExternalUser : RecipientModelType.ExternalGroup,
                    Id = r.RecipientId
                }),
            };

            // One create call covers all recipients.
            var cfrRes = await _apiClient.UploadRequestsCreateAsync(frRs);
            return cfrRes.GetSoapResult<CreateUploadRequestSoapResult>((result) =>
            {
                    // Result holds the error code, message and details joined by semicolons. With
                    // code 0, message "ok" and null details it reads "0;ok;".
                    result.Result = result.ErrorCode + ";" + result.ErrorMessage + ";" + result.ErrorDetails;
                    // Takes the URL of the first returned request, or null when the server
                    // returned none.
                    result.FolderUrl = cfrRes.Result.FirstOrDefault()?.Url;
            });
        }

        /// <summary>
        /// Updates recipients of one file request and optionally deletes other requests. It can
        /// issue up to two calls and reports the outcome of the last one made.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> UpdateFileRequest(string session, string driveId, int uplaodRequestId, ExternalRecipient[] extRecs, ExternalRecipient[] recsCreate, int[] recsDel,
            DateTime validity, bool noExpiry, bool isOtpRequired, NotificationState notificationState, bool doNotSendEmail = false)
        {
            // Existing and newly created recipients are merged. A null extRecs counts as empty,
            // and Union drops entries that compare equal.
            IEnumerable<ExternalRecipient> recs = extRecs ?? new ExternalRecipient[0];
            if (recsCreate != null)
                recs = recs.Union(recsCreate);

            // Every recipient becomes one update entry tied to the same request id, with the same
            // Specific to ExternalUser, otherwise ExternalGroup, mapping as CreateFileRequest.
            var ufrRs = new UpdateUploadRequestModel
            {
                DriveId = driveId,
                ExpireAt = validity,
                NoExpiry = noExpiry,
                IsOTPEnabled = isOtpRequired,
                NotificationState = notificationState == NotificationState.DoNotSend ? DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.DoNotSend : notificationState == NotificationState.SendOneTime ? DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.SendOneTime : DorviVio.Desktop.ApiClient.OpenApi.Client.UploadRequestOptionsModelNotificationState.AlwaysSend,
                Session = session,
                RequestToUpdate = recs.Select(r => new UploadRequestToUpdateModel
                {
                    UploadRequestId = uplaodRequestId,
                    RecipientInfo = new RecipientModel
                    {
                        Email = r.Email,
                        Id = r.RecipientId,
                        Mobile = r.Mobile,
                        Name = r.Fullname,
                        Type = r.RecipientType == EsShare.ShareRecipientType.Specific ? RecipientModelType.ExternalUser : RecipientModelType.ExternalGroup
                    }
                })
            };

            // Stays null when no update call is made, so the deletion check below treats the
            // missing result as success.
            YesNoResult ufrRes = null;
            // The update call is skipped when there are no recipients.
            if (recs.Count() > 0)
                ufrRes = await _apiClient.UploadRequestsUpdateAsync(ufrRs);
            // Deletion runs only if the update succeeded or was skipped, and only when there are
            // ids to delete. A false update result stops it, and the returned result then reflects
            // the failed update.
            if ((ufrRes?.Result ?? true) && recsDel != null && recsDel.Length > 0)
                ufrRes = await _apiClient.UploadRequestsDeleteAsync(new DeleteUploadRequestModel { RequestsToDelete = recsDel });

            // Wraps whichever result was stored last: the delete result if deletion ran, otherwise
            // the update result.
            return ufrRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = ufrRes.Result);
        }

        /// <summary>
        /// Deletes the given file requests in one call and returns the server's yes/no answer.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> DeleteFileRequest(int[] fileRequestIds)
        {
            var dfrRes = await _apiClient.UploadRequestsDeleteAsync(new DeleteUploadRequestModel { RequestsToDelete = fileRequestIds });
            return dfrRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = dfrRes.Result);
        }

        /// <summary>
        /// Resends notification emails for the given file requests and returns the server's yes/no
        /// answer.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> FileRequestResendEmails(int[] fileRequestIds)
        {
            var frreRes = await _apiClient.UploadRequestsResendAsync(new ResendUploadRequestNotificationsModel { UploadRequestIds = fileRequestIds });
            return frreRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = frreRes.Result);
        }

        /// <summary>
        /// Creates or updates the managed (shared) folder at a path, replacing its recipients,
        /// permissions, expiry, capacity and tags with the given values.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> UpdateShareStorage(string driveName, string relPath, StorageType storageType, ShareStorageRecipient[] recipients,
            DateTime? expiry, int capacity, bool autoDelete, int? parentId, bool isOtp, long maxFileSize, int[] documentTags)
        {
            // The drive name and relative path are resolved first, because the endpoint needs the
            // drive id and server path.
            var driveId = _apiDrivesProvider.GetDriveId(driveName);
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);

            // NoExpiry is derived from a null expiry rather than passed in. InternalUser,
            // ExternalUser and Group map directly, and any other recipient type becomes
            // ExternalGroup. Permissions map one to one, with any unlisted value, such as Viewer,
            // sent as Read.
            var msm = new ManageFolderModel
            {
                AutoDelete = autoDelete,
                Capacity = capacity,
                DocumentTagIds = documentTags,
                ExpireAt = expiry,
                IsOTPEnabled = isOtp,
                NoExpiry = expiry == null,
                Recipients = recipients.Select(r => new PermissionRecipientModel
                {
                    Email = r.Email,
                    Id = r.UserId,
                    Mobile = r.Mobile,
                    Name = r.Fullname,
                    Type = r.RecipientType == SharedStorageRecipientType.InternalUser ? RecipientModelType.User :
                           r.RecipientType == SharedStorageRecipientType.ExternalUser ? RecipientModelType.ExternalUser :
                           r.RecipientType == SharedStorageRecipientType.Group ? RecipientModelType.Group : RecipientModelType.ExternalGroup,
                    Permissions = r.Permissions.Select(p => p == StoragePermissionType.Delete ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Delete :
                        p == StoragePermissionType.Edit ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Edit :
                        p == StoragePermissionType.Download ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Download :
                        p == StoragePermissionType.Owner ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Owner :
                        p == StoragePermissionType.Write ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Write :
                        p == StoragePermissionType.Read ? DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Read :
                        DorviVio.Desktop.ApiClient.OpenApi.Client.permissions.Read)
                })
            };
            // The folder model is sent to the server as one update.
            var mfRes = await _apiClient.ManagedFoldersUpdateAsync(driveId, serverPath, msm);
            // The callback sets Result to true without reading mfRes.Result, so success depends
            // only on how GetSoapResult treats the response.
            return mfRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = true);
        }

        /// <summary>
        /// Removes recipient permissions, identified by permission id, from the managed folder at a
        /// path.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> DeleteSharedStorages(string driveId, string relPath, int[] permissionIds)
        {
            var serverPath = ApiDrivesProvider.GetServerPath(relPath);
            var dssRes = await _apiClient.ManagedFoldersDeleteAsync(driveId, serverPath, new DeleteManagedFolderPermissionsModel { PermissionIds = permissionIds });
            return dssRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = dssRes.Result);
        }

        /// <summary>
        /// Resends notification emails to the chosen recipients of the managed folder at a path.
        /// </summary>
        public async Task<SoapResults.YesNoSoapResult> SharedStoragesResendEmails(string driveId, string path, int[] permissionIds)
        {
            var serverPath = ApiDrivesProvider.GetServerPath(path);
            var ssreRes = await _apiClient.ManagedFoldersResendAsync(driveId, serverPath, new ResendManageFolderNotificationsModel { PermissionIds = permissionIds });
            return ssreRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = ssreRes.Result);
        }

        public async Task<SoapResults.YesNoSoapResult> RemoveMyAccess(string driveId) // there is no path for that
        {
            // Drops the current user's own access on the given drive.
            var rmaRes = await _apiClient.ManagedFoldersMyAsync(driveId);
            return rmaRes.GetSoapResult<YesNoSoapResult>((result) => result.Result = rmaRes.Result);
        }

        /// <summary>
        /// Gets a preview URL for a file inside a received share.
        /// </summary>
        public async Task<SoapResults.StringSoapResult> GetPreviewUrl(int shareItemId, string relPath)
        {
            // relPath is passed as given, without the GetServerPath conversion used by the
            // path-based methods. The URL comes from PreviewUrl, not Result.
            var puRes = await _apiClient.SharedInViewAsync(shareItemId, relPath);
            return puRes.GetSoapResult<StringSoapResult>((result) => result.Result = puRes.PreviewUrl);
        }

        /// <summary>
        /// Lists the configured OAuth providers.
        /// </summary>
        public async Task<SoapResult<IEnumerable<OAuthProviderInfoEx>>> GetOAuthConfig()
        {
            var c= await _apiClient.UserLoginOauthConfigAsync();

            // Each provider's id, name and logo is wrapped first in ESOAuthProviderInfo and then
            // in OAuthProviderInfoEx. The projection is lazy and runs when the caller enumerates.
            return c.GetSoapResult<IEnumerable<OAuthProviderInfoEx>, GetOAuthConfigResult>(
                result => result.Result.Select(provider => new OAuthProviderInfoEx(new ESOAuthProviderInfo 
                {
                    Id = provider.Id,
                    Name = provider.Name,
                    Logo = provider.Logo
                })));
        }

        /// <summary>
        /// First OAuth step: fetches the login details for the chosen provider by its id and copies
        /// them into OauthLoginInfo.
        /// </summary>
        public async Task<OauthLoginInfo> GetOAuthLogin(OAuthProviderInfoEx oauthProviderInfo)
        {
            var result = await _authApiClient.GetOauthLogin(oauthProviderInfo.ProviderInfo.Id);
            // The token and URLs are needed for the browser login. CompleteOAuthLogin later
            // receives the session token together with the token the provider returns.
            return new OauthLoginInfo
            {
                ProviderId = result.ProviderId,
                ClientKey = result.ClientKey,
                Token = result.Token,
                LoginUrl = result.LoginUrl,
                SuccessUrl = result.SuccessUrl
            };
        }

        /// <summary>
        /// Final OAuth step: exchanges the session and OAuth tokens for a login and returns only
        /// its refresh token.
        /// </summary>
        public async Task<string> CompleteOAuthLogin(string sessionToken, string oauthToken)
        {
            // The third argument is always false here.
            var result = await _authApiClient.LoginOauth(sessionToken, oauthToken, false);
            return result.RefreshToken;
        }

        /// <summary>
        /// Starts a server-side zip of files from one share and returns the background operation id
        /// that tracks it. isSharedOut chooses between the shared-out and shared-in download
        /// endpoints.
        /// </summary>
        public async Task<SoapResults.GuidSoapResult> ZipSharedFiles(int shareId, IEnumerable<string> files, string zipName, bool isSharedOut)
        {
            SoapResults.GuidSoapResult result;
            // The two branches differ only in model and endpoint types. Each wraps all files in
            // one item entry for the single share id.
            if (isSharedOut)
            {
                // One SharedOutZipItemInfoModel carries the share id and every requested file.
                var soModel = new ZipSharedOutItemsModel
                {
                    Items = new SharedOutZipItemInfoModel[]
                    {
                        new SharedOutZipItemInfoModel
                        {
                            Items = files,
                            ShareId = shareId
                        }
                    },
                    ZipName = zipName
                };
                // The server creates the zip in the background and replies with an operation id
                // instead of the file.
                var zsofRes = await _apiClient.SharedOutDownloadAsync(soModel);
                result = zsofRes.GetSoapResult<SoapResults.GuidSoapResult>(
                    (_result) =>
                    {
                        // A response without an operation id is turned into an OpenApiException
                        // thrown from inside the callback, so callers never get an empty Guid.
                        if (!zsofRes.BackgroundOperationId.HasValue)
                            throw new DorviVio.Desktop.ApiClient.OpenApi.Exception.OpenApiException("No OperationId received!", zsofRes);
                        _result.Result = zsofRes.BackgroundOperationId.Value;
                    });
            }
            else
            {
                // The shared-in model has the same shape: one entry with the share id and all
                // files.
                var si = new ZipSharedInItemsModel
                {
                    Items = new SharedInZipItemInfoModel[]
                    {
                        new SharedInZipItemInfoModel
                        {
                            ShareId = shareId,
                            Items = files
                        }
                    },
                    ZipName = zipName
                };
                var zsifRes = await _apiClient.SharedInDownloadPostAsync(si);
                result = zsifRes.GetSoapResult<SoapResults.GuidSoapResult>(
                    (_result) =>
                    {
                        // Same rule as the shared-out branch: no operation id, then
                        // OpenApiException.
                        if (!zsifRes.BackgroundOperationId.HasValue)
                            throw new DorviVio.Desktop.ApiClient.OpenApi.Exception.OpenApiException("No OperationId received!", zsifRes);
                        _result.Result = zsifRes.BackgroundOperationId.Value;
                    });
            }

            return result;
        }

        /// <summary>
        /// Zips the folders of several file requests into one archive. It returns the background
        /// operation id and throws when none arrives.
        /// </summary>
        public async Task<SoapResults.GuidSoapResult> ZipFileRequests(IEnumerable<int> fileRequestsIds, string zipName)
        {
            var soModel = new ZipUploadRequestsFoldersModel
            {
                UploadRequestIds = fileRequestsIds,
                ZipName = zipName
            };

            var zfrRes = await _apiClient.UploadRequestsDownloadAsync(soModel);
            return zfrRes.GetSoapResult<SoapResults.GuidSoapResult>((result) =>
            {
                if (!zfrRes.BackgroundOperationId.HasValue)
                    throw new DorviVio.Desktop.ApiClient.OpenApi.Exception.OpenApiException("No OperationId received!", zfrRes);
                result.Result = zfrRes.BackgroundOperationId.Value;
            });
        }

        /// <summary>
        /// Ranks a permission array into one access level. The checks run in the order Owner,
        /// Delete (Author), Write (Contributor), Read (Reader), Viewer, and the first match wins.
        /// For example, [Read, Delete, Write] gives Author.
        /// </summary>
        public static EsShare2.StorageAccess GetStorageAccess(StoragePermissionType[] permissions)
        {
            // work this out from the permissions list...
            var access = EsShare2.StorageAccess.NoAccess;
            // A null array gives NoAccess, as does an array holding only other values. For
            // example, [Edit] or [Download] alone gives NoAccess.
            if (permissions != null)
            {
                if (permissions.Contains(StoragePermissionType.Owner))
                    access = EsShare2.StorageAccess.Owner;
                else if (permissions.Contains(StoragePermissionType.Delete))
                    access = EsShare2.StorageAccess.Author;
                else if (permissions.Contains(StoragePermissionType.Write))
                    access = EsShare2.StorageAccess.Contributor;
                else if (permissions.Contains(StoragePermissionType.Read))
                    access = EsShare2.StorageAccess.Reader;
                else if (permissions.Contains(StoragePermissionType.Viewer))
                    access = EsShare2.StorageAccess.Viewer;
            }
            // Callers derive CanShare from this value, so only an array containing Owner lets a
            // recipient share.
            return access;
        }
    }
}
