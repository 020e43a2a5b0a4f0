/*
 * Converts the user, settings and drive models read from the Open API into the app's Settings* and
 * Drive* models, copying fields one to one. ToSettingsModel and ToDriveModel are the composite
 * entry points: each calls one converter per nested section, and ToDrivePolicyModel goes one level
 * deeper for the per-drive policies. Collections are copied into new lists with ConvertAll, and
 * enum-typed fields cross over by explicit casts that keep the numeric value. A source object is
 * null-checked only where the code does so explicitly; any other null source makes its converter
 * throw NullReferenceException.
 */
using DorviVio.Desktop.ApiClient.Model.User;
using DorviVio.Desktop.ApiClient.OpenApi.Client;
using System.Linq;

namespace DorviVio.Desktop.ApiClient.OpenApi.Extension
{
    public static class UserApiExtension
    {
        /// <summary>
        /// Builds the whole settings tree in one pass. Several sections change name on the way:
        /// Policy becomes System, SystemConfig becomes Connection, UploadRequest becomes
        /// FileRequest and ManageFolder becomes Manage. UploadFileNotification is the only section
        /// allowed to be null; it then stays null in the result. A null Policy, PreviewConfig or
        /// any other section throws inside its converter.
        /// </summary>
        public static SettingsModel ToSettingsModel(this UserSystemSettingsModel settingsModel)
        {
            return new SettingsModel()
            {
                System = settingsModel.Policy.ToSettingsSystemModel(),
                Preview = settingsModel.PreviewConfig.ToSettingsPreviewModel(),
                WebEdit = settingsModel.WebEditConfig.ToSettingsWebEditModel(),
                Search = settingsModel.SearchConfig.ToSettingsSearchModel(),
                Connection = settingsModel.SystemConfig.ToSettingsConnectionModel(),
                NewDocuments = settingsModel.NewDocuments.ToSettingsNewDocumentsModel(),
                Features = settingsModel.Features.ToSettingsFeaturesModel(),
                Storage = settingsModel.Storage.ToSettingsStorageModel(),
                Share = settingsModel.Share.ToSettingsShareModel(),
                FileRequest = settingsModel.UploadRequest.ToSettingsFileRequest(),
                Manage = settingsModel.ManageFolder.ToSettingsManageModel(),
                DriveCategories = settingsModel.DriveCategories.ToSettingsDriveCategoriesModel(),
                UploadFileNotification = settingsModel.UploadFileNotification != null ? settingsModel.UploadFileNotification.ToSettingsUploadFileNotification() : null
            };
        }

        /// <summary>
        /// ToSettingsModel does not call this, so the profile is converted on its own. AccountType
        /// and Status are cast by numeric value, so an undefined source value passes through
        /// unchecked. PasswordExpirationDays is explicitly cast to int.
        /// </summary>
        public static SettingsProfileModel ToSettingsProfileModel(this UserProfileModel model)
        {
            return new SettingsProfileModel()
            {
                AccountName = model.AccountName,
                AccountType = (SettingsProfileAccountType)model.AccountType,
                CompanyName = model.CompanyName,
                Email = model.Email,
                FullName = model.FullName,
                IsChangePasswordEnabled = model.IsChangePasswordEnabled,
                IsPasswordExpirationEnabled = model.IsPasswordExpirationEnabled,
                Mobile = model.Mobile,
                PasswordExpirationDays = (int)model.PasswordExpirationDays,
                Status = (SettingsProfileStatus)model.Status
            };
        }

        /// <summary>
        /// Also outside ToSettingsModel. Copies the user's data flags and AccessReviewId unchanged.
        /// </summary>
        public static SettingsDataModel ToSettingsDataModel(this UserDataInfoModel dataModel)
        {
            return new SettingsDataModel()
            {
                AccessReviewId = dataModel.AccessReviewId,
                HasFavourites = dataModel.HasFavourites,
                HasHistory = dataModel.HasHistory,
                HasPendingApprovals = dataModel.HasPendingApprovals,
                HasRequestsForApproval = dataModel.HasRequestsForApproval,
                HasSharedIn = dataModel.HasSharedIn,
                HasWorkflows = dataModel.HasWorkflows
            };
        }

        /// <summary>
        /// Source for SettingsModel.System; only HomingDays is carried over.
        /// </summary>
        public static SettingsSystemModel ToSettingsSystemModel(this SystemPolicyModel systemPolicy)
        {
            return new SettingsSystemModel()
            {
                HomingDays = systemPolicy.HomingDays
            };
        }

        /// <summary>
        /// The source Enabled flag becomes IsEnabled; nothing else is read.
        /// </summary>
        public static SettingsPreviewModel ToSettingsPreviewModel(this PreviewConfigModel previewConfig)
        {
            return new SettingsPreviewModel()
            {
                IsEnabled = previewConfig.Enabled
            };
        }

        /// <summary>
        /// Same shape as ToSettingsPreviewModel, for the web edit section.
        /// </summary>
        public static SettingsWebEditModel ToSettingsWebEditModel(this WebEditConfigModel webEditConfig)
        {
            return new SettingsWebEditModel()
            {
                IsEnabled = webEditConfig.Enabled
            };
        }

        /// <summary>
        /// UniversalSearchEnabled gains the Is prefix, and SearchUrl is copied unchanged.
        /// </summary>
        public static SettingsSearchModel ToSettingsSearchModel(this SearchConfigModel searchConfig)
        {
            return new SettingsSearchModel()
            {
                IsUniversalSearchEnabled = searchConfig.UniversalSearchEnabled,
                SearchUrl = searchConfig.SearchUrl
            };
        }

        /// <summary>
        /// Exposes only the TLS protocol meant for client apps as the connection setting.
        /// </summary>
        public static SettingsConnectionModel ToSettingsConnectionModel(this SystemConfigModel connectionConfig)
        {
            return new SettingsConnectionModel()
            {
                TlsProtocol = connectionConfig.TlsProtocolForClientApps
            };
        }

        /// <summary>
        /// Documents must be non-null, because Enumerable.ToList throws ArgumentNullException on
        /// null. An empty sequence gives an empty list, and each item goes through
        /// ToSettingsNewDocumentModel in source order.
        /// </summary>
        public static SettingsNewDocumentsModel ToSettingsNewDocumentsModel(this NewDocumentsConfigModel newDocumentsConfig)
        {
            return new SettingsNewDocumentsModel()
            {
                Documents = newDocumentsConfig.Documents.ToList().ConvertAll(d => d.ToSettingsNewDocumentModel())
            };
        }

        /// <summary>
        /// Copies Key, Title, NameTemplate and Extension one to one, each unchanged.
        /// </summary>
        public static SettingsNewDocumentModel ToSettingsNewDocumentModel(this NewDocumentModel newDocumentConfig)
        {
            return new SettingsNewDocumentModel()
            {
                Key = newDocumentConfig.Key,
                Title = newDocumentConfig.Title,
                NameTemplate = newDocumentConfig.NameTemplate,
                Extension = newDocumentConfig.Extension
            };
        }

        /// <summary>
        /// Takes three feature fields. DefaultReaderFileAction is stored as ReaderFileAction.
        /// </summary>
        public static SettingsFeaturesModel ToSettingsFeaturesModel(this FeaturesSystemSettingsModel featuresConfig)
        {
            return new SettingsFeaturesModel()
            {
                IsDownloadConfirmationEnabled = featuresConfig.DownloadConfirmationEnabled,
                IsDocumentTagsConfigured = featuresConfig.DocumentTagsConfigured,
                ReaderFileAction = featuresConfig.DefaultReaderFileAction,
            };
        }
        
        /// <summary>
        /// The check-out and versions flags gain the Is prefix; their values are unchanged.
        /// </summary>
        public static SettingsStorageModel ToSettingsStorageModel(this StorageSystemSettingsModel storageConfig)
        {
            return new SettingsStorageModel()
            {
                IsFileCheckOutEnabled = storageConfig.FileCheckOutEnabled,
                IsFileVersionsEnabled = storageConfig.FileVersionsEnabled                
            };
        }

        /// <summary>
        /// The share, file request and manage sections all carry OtpLabel and MaxDuration; only
        /// share also copies TermsAndConditions.
        /// </summary>
        public static SettingsShareModel ToSettingsShareModel(this ShareSystemSettingsModel shareConfig)
        {
            return new SettingsShareModel()
            {
                TermsAndConditions = shareConfig.TermsAndConditions,
                OtpLabel = shareConfig.OtpLabel,
                MaxDuration = shareConfig.MaxDuration
            };
        }

        /// <summary>
        /// Fed from UserSystemSettingsModel.UploadRequest, which becomes SettingsModel.FileRequest.
        /// </summary>
        public static SettingsFileRequest ToSettingsFileRequest(this UploadRequestSystemSettingsModel uploadConfig)
        {
            return new SettingsFileRequest()
            {
                OtpLabel = uploadConfig.OtpLabel,
                MaxDuration = uploadConfig.MaxDuration
            };
        }

        /// <summary>
        /// Fed from ManageFolder and copies the same two fields as the file request section.
        /// </summary>
        public static SettingsManageModel ToSettingsManageModel(this ManageFolderSystemSettingsModel manageConfig)
        {
            return new SettingsManageModel()
            {
                OtpLabel = manageConfig.OtpLabel,
                MaxDuration = manageConfig.MaxDuration
            };
        }

        /// <summary>
        /// As with the new documents list, Categories must be non-null. Each category keeps only
        /// its Id and Color, in source order.
        /// </summary>
        public static SettingsDriveCategoriesModel ToSettingsDriveCategoriesModel(this DriveCategoriesModel driveCategories)
        {
            return new SettingsDriveCategoriesModel()
            {
                Categories = driveCategories.Categories.ToList().ConvertAll(c => c.ToSettingsDriveCategoryModel())
            };
        }

        public static SettingsDriveCategoryModel ToSettingsDriveCategoryModel(this DriveCategoryModel driveCategory)
        {
            return new SettingsDriveCategoryModel()
            {
                Id = driveCategory.Id,
                Color = driveCategory.Color
            };
        }

        /// <summary>
        /// CustomDays is the only list here that may be null: the ?. keeps a null source as null
        /// instead of throwing. Each day is cast to SettingsCustomDays by value, and FrequencyType
        /// is stored as Frequency.
        /// </summary>
        public static SettingsUploadFileNotification ToSettingsUploadFileNotification(this UploadFileNotificationSystemSettingsModel uploadFileNotificationsConfig)
        {
            return new SettingsUploadFileNotification()
            {
                Frequency = uploadFileNotificationsConfig.FrequencyType,
                CustomDays = uploadFileNotificationsConfig.CustomDays?.ToList().ConvertAll(d => (SettingsCustomDays)d),
                Message = uploadFileNotificationsConfig.Message,
                FooterText = uploadFileNotificationsConfig.FooterText,
            };
        }

        /// <summary>
        /// Entry point for one drive. Permissions must be non-null, and each entry is cast to
        /// DrivePermissions. Policy and Properties must also be non-null, while GroupProperties may
        /// be null and then stays null.
        /// </summary>
        public static DriveModel ToDriveModel(this UserDriveModel drive)
        {
            return new DriveModel()
            {
                Id = drive.Id,
                DriveId = drive.DriveId,
                Name = drive.Name,
                Type = drive.Type,
                IsRecycleBinEnabled = drive.IsRecycleBinEnabled,
                Permissions = drive.Permissions.ToList().ConvertAll(p => (DrivePermissions)p),
                Policy = drive.Policy.ToDrivePolicyModel(),
                Properties = drive.Properties.ToDrivePropertiesModel(),
                GroupProperties = drive.GroupProperties != null ? drive.GroupProperties.ToDriveGroupPropertiesModel() : null
            };
        }

        /// <summary>
        /// Copies the three part sizes and the delta-sync and partial-upload flags unchanged. The
        /// part sizes are not compared with each other here.
        /// </summary>
        public static DrivePropertiesModel ToDrivePropertiesModel(this UserDrivePropertiesModel propeties)
        {
            return new DrivePropertiesModel()
            {
                DefaultPartSize = propeties.DefaultPartSize,
                MinPartSize = propeties.MinPartSize,
                MaxPartSize = propeties.MaxPartSize,
                IsDeltaSyncSupported = propeties.IsDeltaSyncSupported,
                IsSupportPartialUpload = propeties.IsSupportPartialUpload
            };
        }

        /// <summary>
        /// Called only when GroupProperties is non-null. Copies CategoryId, IsHidden, IsPinned and
        /// OrderValue.
        /// </summary>
        public static DriveGroupPropertiesModel ToDriveGroupPropertiesModel(this UserDriveGroupPropertiesBaseModel groupProperties)
        {
            return new DriveGroupPropertiesModel()
            {
                CategoryId = groupProperties.CategoryId,
                IsHidden = groupProperties.IsHidden,
                IsPinned = groupProperties.IsPinned,
                OrderValue = groupProperties.OrderValue
            };
        }

        /// <summary>
        /// All eight policy sections must be non-null. Desktop maps to DesktopApp, UploadRequests
        /// to FileRequest and ManageFolder to Manage; the last goes through
        /// ConvertDriveManageFolderPolicyModel.
        /// </summary>
        public static DrivePolicyModel ToDrivePolicyModel(this UserDrivePolicyModel drivePolicy)
        {
            return new DrivePolicyModel()
            {
                System = drivePolicy.System.ToDriveSystemPolicyModel(),
                Secure = drivePolicy.Secure.ToDriveSecurePolicyModel(),
                DesktopApp = drivePolicy.Desktop.ToDriveDesktopAppPolicyModel(),
                Upload = drivePolicy.Upload.ToDriveUploadPolicyModel(),
                TrackChanges = drivePolicy.TrackChanges.ToDriveTrackChangesPolicyModel(),
                Share = drivePolicy.Share.ToDriveSharePolicyModel(),
                FileRequest = drivePolicy.UploadRequests.ToDriveUploadRequestPolicyModel(),
                Manage = drivePolicy.ManageFolder.ConvertDriveManageFolderPolicyModel()
            };
        }

        /// <summary>
        /// OtpEnabled becomes IsOtpEnabled.
        /// </summary>
        public static DriveSystemPolicyModel ToDriveSystemPolicyModel(this UserDriveSystemPolicyModel systemPolicy)
        {
            return new DriveSystemPolicyModel()
            {
                IsOtpEnabled = systemPolicy.OtpEnabled
            };
        }

        /// <summary>
        /// Per-drive HomingDays, kept apart from the system-wide value copied by
        /// ToSettingsSystemModel.
        /// </summary>
        public static DriveSecurePolicyModel ToDriveSecurePolicyModel(this UserDriveSecurePolicyModel securePolicy)
        {
            return new DriveSecurePolicyModel()
            {
                HomingDays = securePolicy.HomingDays
            };
        }

        /// <summary>
        /// SyncEnabled becomes IsSyncEnabled, and SyncInterval is copied unchanged.
        /// </summary>
        public static DriveDesktopAppPolicyModel ToDriveDesktopAppPolicyModel(this UserDriveDesktopAppPolicyModel desktopPolicy)
        {
            return new DriveDesktopAppPolicyModel()
            {
                IsSyncEnabled = desktopPolicy.SyncEnabled,
                SyncInterval = desktopPolicy.SyncInterval
            };
        }

        /// <summary>
        /// FileSize, FileExtensions and the FileExtensionsWhiteList flag are copied together,
        /// unchanged.
        /// </summary>
        public static DriveUploadPolicyModel ToDriveUploadPolicyModel(this UserDriveUploadPolicyModel uploadPolicy)
        {
            return new DriveUploadPolicyModel()
            {
                FileSize = uploadPolicy.FileSize,
                FileExtensions = uploadPolicy.FileExtensions,
                IsFileExtensionsWhiteList = uploadPolicy.FileExtensionsWhiteList
            };
        }

        public static DriveTrackChangesPolicyModel ToDriveTrackChangesPolicyModel(this UserDriveTrackChangesPolicyModel tcPolicy)
        {
            return new DriveTrackChangesPolicyModel()
            {
                IsEnabled = tcPolicy.Enabled
            };
        }

        /// <summary>
        /// Internal and External become IsInternalEnabled and IsExternalEnabled.
        /// NotificationsDefault is cast to DriveSharePolicyNotificationsDefault by numeric value,
        /// so both enums must share numbering.
        /// </summary>
        public static DriveSharePolicyModel ToDriveSharePolicyModel(this UserDriveSharePolicyModel sharePolicy)
        {
            return new DriveSharePolicyModel()
            {
                IsInternalEnabled = sharePolicy.Internal,
                IsExternalEnabled = sharePolicy.External,
                IsExpireRequired = sharePolicy.ExpireRequired,
                DefaultDuration = sharePolicy.DefaultDuration,
                IsOtpRequired = sharePolicy.OtpRequired,
                IsNotificationsEnabled = sharePolicy.NotificationsEnabled,
                NotificationsDefault = (DriveSharePolicyNotificationsDefault)sharePolicy.NotificationsDefault,
                DownloadAttempts = sharePolicy.DownloadAttempts
            };
        }

        /// <summary>
        /// Unlike in the share policy, NotificationsDefault is assigned without a cast. Each limit
        /// comes with its own Required flag, such as UploadAttemptsRequired beside UploadAttempts,
        /// and both halves are copied unchanged.
        /// </summary>
        public static DriveUploadRequestPolicyModel ToDriveUploadRequestPolicyModel(this UserDriveUploadRequestPolicyModel urPolicy)
        {
            return new DriveUploadRequestPolicyModel()
            {
                IsEnabled = urPolicy.Enabled,
                IsExpireRequired = urPolicy.ExpireRequired,
                DefaultDuration = urPolicy.DefaultDuration,
                IsOtpRequired = urPolicy.OtpRequired,
                IsNotificationsEnabled = urPolicy.NotificationsEnabled,
                NotificationsDefault = urPolicy.NotificationsDefault,
                IsUploadAttemptsRequired = urPolicy.UploadAttemptsRequired,
                UploadAttempts = urPolicy.UploadAttempts,
                IsFileSizeRequired = urPolicy.FileSizeRequired,
                FileSize = urPolicy.FileSize,
                IsFileExtensionsRequired = urPolicy.FileExtensionsRequired,
                FileExtensions = urPolicy.FileExtensions,
                IsFileExtensionsWhiteList = urPolicy.FileExtensionsWhiteList
            };
        }

        /// <summary>
        /// Takes the share policy's internal, external, expiry, default duration and OTP fields
        /// plus the upload size and extension limits. It has no notification or download-attempt
        /// fields.
        /// </summary>
        public static DriveManageFolderPolicyModel ConvertDriveManageFolderPolicyModel(this UserDriveManageFolderPolicyModel managePolicy)
        {
            return new DriveManageFolderPolicyModel()
            {
                IsInternalEnabled = managePolicy.Internal,
                IsExternalEnabled = managePolicy.External,
                IsExpireRequired = managePolicy.ExpireRequired,
                DefaultDuration = managePolicy.DefaultDuration,
                IsOtpRequired = managePolicy.OtpRequired,
                FileSize = managePolicy.FileSize,
                FileExtensions = managePolicy.FileExtensions,
                IsFileExtensionsWhiteList = managePolicy.FileExtensionsWhiteList
            };
        }
    }
}
