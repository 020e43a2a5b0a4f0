using System.Collections.Generic;
using DorviVio.Desktop.ApiClient.Model.User;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    public class UserSystemSettingsModel : ESResult
    {
        public SystemPolicyModel Policy { get; set; }

        public PreviewConfigModel PreviewConfig { get; set; }

        public WebEditConfigModel WebEditConfig { get; set; }

        public SearchConfigModel SearchConfig { get; set; }

        public SystemConfigModel SystemConfig { get; set; }

        public NewDocumentsConfigModel NewDocuments { get; set; }

        public FeaturesSystemSettingsModel Features { get; set; }

        public StorageSystemSettingsModel Storage { get; set; }

        public ShareSystemSettingsModel Share { get; set; }

        public UploadRequestSystemSettingsModel UploadRequest { get; set; }

        public ManageFolderSystemSettingsModel ManageFolder { get; set; }

        public DriveCategoriesModel DriveCategories { get; set; }

        public UploadFileNotificationSystemSettingsModel UploadFileNotification { get; set; }
    }

    public class PreviewConfigModel
    {
        public bool Enabled { get; set; }
    }

    public class WebEditConfigModel
    {
        public bool Enabled { get; set; }
    }

    public class SearchConfigModel
    {
        public bool UniversalSearchEnabled { get; set; }

        public string SearchUrl { get; set; }
    }

    public class SystemConfigModel
    {
        public SettingsTlsProtocol TlsProtocolForClientApps { get; set; }
    }

    public class NewDocumentsConfigModel
    {
        public IEnumerable<NewDocumentModel> Documents { get; set; }
    }

    public class NewDocumentModel
    {
        public string Key { get; set; }

        public string Title { get; set; }

        public string NameTemplate { get; set; }

        public string Extension { get; set; }
    }

    public class FeaturesSystemSettingsModel
    {
        public bool DownloadConfirmationEnabled { get; set; }

        public bool DocumentTagsConfigured { get; set; }

        public SettingsReaderFileAction DefaultReaderFileAction { get; set; }
    }

    public class UploadRequestSystemSettingsModel
    {
        public string OtpLabel { get; set; }

        public int MaxDuration { get; set; }
    }

    public class ManageFolderSystemSettingsModel
    {
        public string OtpLabel { get; set; }

        public int MaxDuration { get; set; }
    }

    public class DriveCategoriesModel
    {
        public IEnumerable<DriveCategoryModel> Categories { get; set; }
    }

    public class DriveCategoryModel
    {
        public int Id { get; set; }

        public string Color { get; set; }
    }

    public class UploadFileNotificationSystemSettingsModel
    {
        public SettingsUploadFileNotificationFrequency FrequencyType { get; set; }

        public IEnumerable<int> CustomDays { get; set; }

        public string Message { get; set; }

        public string FooterText { get; set; }
    }

    public class UserDataInfoModel : ESResult
    {
        public bool HasSharedIn { get; set; }

        public bool HasWorkflows { get; set; }

        public bool HasPendingApprovals { get; set; }

        public bool HasRequestsForApproval { get; set; }

        public bool HasFavourites { get; set; }

        public bool HasHistory { get; set; }

        public int? AccessReviewId { get; set; }
    }

    public class GetUserDrivesResult : ESResult
    {
        public IEnumerable<UserDriveModel> Drives { get; set; }
    }

    public class UserDriveModel
    {
        public string Id { get; set; }

        public int DriveId { get; set; }

        public string Name { get; set; }

        public DriveType Type { get; set; }

        public bool IsRecycleBinEnabled { get; set; }

        public IEnumerable<Permissions> Permissions { get; set; }

        public UserDrivePolicyModel Policy { get; set; }

        public UserDrivePropertiesModel Properties { get; set; }

        public UserDriveGroupPropertiesBaseModel GroupProperties { get; set; }
    }

    public class UserDrivePropertiesModel
    {
        public bool IsSupportPartialUpload { get; set; }

        public long DefaultPartSize { get; set; }

        public long MinPartSize { get; set; }

        public long MaxPartSize { get; set; }

        public bool IsDeltaSyncSupported { get; set; }
    }

    public class UserDriveGroupPropertiesBaseModel
    {
        public bool IsPinned { get; set; }

        public bool IsHidden { get; set; }

        public int? OrderValue { get; set; }

        public int? CategoryId { get; set; }
    }

    public class UserDrivePolicyModel
    {
        public UserDriveSystemPolicyModel System { get; set; }

        public UserDriveSecurePolicyModel Secure { get; set; }

        public UserDriveDesktopAppPolicyModel Desktop { get; set; }

        public UserDriveUploadPolicyModel Upload { get; set; }

        public UserDriveTrackChangesPolicyModel TrackChanges { get; set; }

        public UserDriveSharePolicyModel Share { get; set; }

        public UserDriveUploadRequestPolicyModel UploadRequests { get; set; }

        public UserDriveManageFolderPolicyModel ManageFolder { get; set; }
    }

    public class UserDriveSystemPolicyModel
    {
        public bool OtpEnabled { get; set; }
    }

    public class UserDriveSecurePolicyModel
    {
        public int HomingDays { get; set; }
    }

    public class UserDriveDesktopAppPolicyModel
    {
        public bool SyncEnabled { get; set; }

        public int SyncInterval { get; set; }
    }

    public class UserDriveUploadPolicyModel
    {
        public long FileSize { get; set; }

        public string FileExtensions { get; set; }

        public bool FileExtensionsWhiteList { get; set; }
    }

    public class UserDriveTrackChangesPolicyModel
    {
        public bool Enabled { get; set; }
    }

    public class UserDriveSharePolicyModel
    {
        public bool Internal { get; set; }

        public bool External { get; set; }

        public bool ExpireRequired { get; set; }

        public int DefaultDuration { get; set; }

        public bool OtpRequired { get; set; }

        public bool NotificationsEnabled { get; set; }

        public UserDriveSharePolicyModelNotificationsDefault NotificationsDefault { get; set; }

        public int DownloadAttempts { get; set; }
    }

    public enum UserDriveSharePolicyModelNotificationsDefault
    {
        _0 = 0,
        _1 = 1,
        _2 = 2,
    }

    public class UserDriveUploadRequestPolicyModel
    {
        public bool Enabled { get; set; }

        public bool ExpireRequired { get; set; }

        public int DefaultDuration { get; set; }

        public bool OtpRequired { get; set; }

        public bool NotificationsEnabled { get; set; }

        public DriveUploadRequestPolicyNotificationsDefault NotificationsDefault { get; set; }

        public bool UploadAttemptsRequired { get; set; }

        public int UploadAttempts { get; set; }

        public bool FileSizeRequired { get; set; }

        public long FileSize { get; set; }

        public bool FileExtensionsRequired { get; set; }

        public string FileExtensions { get; set; }

        public bool FileExtensionsWhiteList { get; set; }
    }

    public class UserDriveManageFolderPolicyModel
    {
        public bool Internal { get; set; }

        public bool External { get; set; }

        public bool ExpireRequired { get; set; }

        public int DefaultDuration { get; set; }

        public bool OtpRequired { get; set; }

        public long FileSize { get; set; }

        public string FileExtensions { get; set; }

        public bool FileExtensionsWhiteList { get; set; }
    }
}
