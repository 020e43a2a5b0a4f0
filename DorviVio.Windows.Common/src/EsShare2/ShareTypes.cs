using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.EsShare2;

#pragma warning disable CS1591

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetSharedListExOptions))]
[XmlInclude(typeof(GetSharedItemInfoOptions))]
[XmlInclude(typeof(GetSharedListOptions))]
[XmlInclude(typeof(CheckInSharedInCoEditFileOptions))]
[XmlInclude(typeof(UndoSharedInCoEditFileOptions))]
[XmlInclude(typeof(GetSharedInEditSessionsOptions))]
public class CommonStorageOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class LoginExOptions : LoginOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CompleteOAuthLoginOptions : LoginOptions
{
    public bool SecureLogin { get; set; }
    public bool RememberMe { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateSessionOptions : ESOptions
{
    public string DeviceID { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetOAuthProvidersOptions : ESOptions
{
    public string Key { get; set; }
    public string DeviceID { get; set; }
    public string DeviceType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ShareItemsOptions))]
[XmlInclude(typeof(ShareInternalOptions))]
[XmlInclude(typeof(ShareExternalOptions))]
[XmlInclude(typeof(ShareExtendOptions))]
[XmlInclude(typeof(CreateUploadRequestOptions))]
public class ShareOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareItemsOptions : ShareOptions
{
    [XmlElement(IsNullable=true)]
    public int? DriveId { get; set; }
    [XmlElement(IsNullable=true)]
    public bool? IsSharedDrive { get; set; }
    public ShareFileInfo[] Documents { get; set; }
    public ShareRecipientInfo[] Recipients { get; set; }
    public DateTime ExpiryDate { get; set; }
    public bool NoExpiry { get; set; }
    public string Subject { get; set; }
    public string Message { get; set; }
    public bool OtpRequired { get; set; }
    public bool SendAllNotifications { get; set; }
    public bool DoNotSendEmails { get; set; }
    public ShareMode Mode { get; set; }
    public int NumberOfDownload { get; set; }
    public NotificationState Notifications { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareInternalOptions : ShareOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareExternalOptions : ShareOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareExtendOptions : ShareOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateUploadRequestOptions : ShareOptions
{
    public DateTime ExpiryDate { get; set; }
    public bool NoExpiry { get; set; }
    public string[] FileExtensions { get; set; }
    public long FileSize { get; set; }
    public string Message { get; set; }
    public int NumberOfUpload { get; set; }
    public bool OtpRequired { get; set; }
    public NotificationState Notifications { get; set; }
    public string Subject { get; set; }
    public bool UseCurrentSettings { get; set; }
    [XmlElement(IsNullable=true)]
    public int? StorageSpaceId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateSharedInfoOptions : ESOptions
{
    public ShareInfoToUpdate[] InfoToUpdate { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateUploadRequestOptions : ESOptions
{
    public string Session { get; set; }
    public UploadRequestToUpdate[] RequestToUpdate { get; set; }
    public int[] RequestToDelete { get; set; }
    public ExternalRecipient[] RequestToCreate { get; set; }
    public UpdateSettings Settings { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUploadRequestsOptions : ESOptions
{
    public string Session { get; set; }
    public bool IncludeDeleted { get; set; }
    public bool FilterOutToSender { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUploadRequestOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ValidateUploadRequestTitleOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class Send2FAOTPOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class Validate2FAOTPOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateWipeDeviceStatusOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateExternalGroupOptions : ESOptions
{
    public string Name { get; set; }
    public ExternalRecipient[] Users { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class DeleteExternalRecipientOptions : ESOptions
{
    public int RecipientId { get; set; }
    public ShareRecipientType RecipientType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFavoriteItemsOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class RemoveMyAccessOptions : ESOptions
{
    public int SharedStorageId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ValidateRecipientsOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GenerateCAPTCHAOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class SendEWAPIAlertOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetShareThumbnailInfoOptions : ESOptions
{
    public bool ShareIn { get; set; }
    public ShareItemThumbnailRequest[] FileShares { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(DeleteOperationOptions))]
[XmlInclude(typeof(CancelOperationOptions))]
[XmlInclude(typeof(GetZipFilesStatusOptions))]
public class OperationOptions : ESOptions
{
    public Guid OperationGuid { get; set; }
    public bool IsExternal { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class DeleteOperationOptions : OperationOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CancelOperationOptions : OperationOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetZipFilesStatusOptions : OperationOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ZipFilesOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ZipFileRequestFoldersOptions : ESOptions
{
    public int[] FileRequestIds { get; set; }
    public string ZipName { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ZipSharedFilesOptions : ESOptions
{
    public ZipSharedFileInfo[] Files { get; set; }
    public string ZipName { get; set; }
    public bool IsSharedOut { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetShareExSettingsOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedPathOptions : ESOptions
{
    public Guid Guid { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedStorageOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ResendSharedStoragesEmailsOptions : ESOptions
{
    public int[] IdList { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class DeleteSharedStoragesOptions : ESOptions
{
    public int[] IdList { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedStoragesOptions : ESOptions
{
    public bool ByRecipient { get; set; }
    public string Path { get; set; }
    public bool Detailed { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FindUsersOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(UpdateSharedStoragesOptions))]
[XmlInclude(typeof(ShareStorageOptions))]
public class ShareStorageCommonOptions : ESOptions
{
    [XmlElement(IsNullable=true)]
    public DateTime? ExpiryDate { get; set; }
    public int Capacity { get; set; }
    public bool AutoDelete { get; set; }
    public bool OTPRequired { get; set; }
    public long FileSizeLimit { get; set; }
    public int[] DocumentTags { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateSharedStoragesOptions : ShareStorageCommonOptions
{
    public UpdateSharedStorage[] SharedStorages { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareStorageOptions : ShareStorageCommonOptions
{
    public string StorageName { get; set; }
    public ShareStorageRecipient[] Recipients { get; set; }
    [XmlElement(IsNullable=true)]
    public int? ParentId { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(GetUsersFromGroupSharedDriveOptions))]
public class GetUsersFromGroupOptions : ESOptions
{
    public int GroupId { get; set; }
    public bool IsExternal { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUsersFromGroupSharedDriveOptions : GetUsersFromGroupOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetRecipientListOptions : ESOptions
{
    public bool IncludeExternalUsers { get; set; }
    public bool IncludeInternalUsers { get; set; }
    public bool IncludeGroups { get; set; }
    public bool IncludeExternalGroups { get; set; }
    public string FilterQuery { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUsersToShareOptions : ESOptions
{
    public bool OnlyExternalUsers { get; set; }
    public bool OnlyInternalUsers { get; set; }
    public string FilterQuery { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class LoginShareExOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(ForgetPasswordOptions))]
public class CAPTCHAOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ForgetPasswordOptions : CAPTCHAOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSettingsOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedListExOptions : CommonStorageOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedItemInfoOptions : CommonStorageOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedListOptions : CommonStorageOptions
{
    public bool SharedInList { get; set; }
    [XmlElement(IsNullable=true)]
    public int? SharedFolderId { get; set; }
    public string SharedFolderRelativePath { get; set; }
    public string FileLink { get; set; }
    [XmlElement(IsNullable=true)]
    public int? FileLinkDriveId { get; set; }
    public bool FilterOutSharedToSender { get; set; }
    public bool SkipValidateLinks { get; set; }
    public bool IsUnderApproval { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CheckInSharedInCoEditFileOptions : CommonStorageOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UndoSharedInCoEditFileOptions : CommonStorageOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedInEditSessionsOptions : CommonStorageOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateUserStoragePropertiesOptions : ESOptions
{
    public UserStoragePropertiesSet[] Updates { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSignUrlOptions : ESOptions
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(YesNoResult))]
[XmlInclude(typeof(IntegerResult))]
[XmlInclude(typeof(LoginResult))]
[XmlInclude(typeof(CompleteOAuthLoginResult))]
[XmlInclude(typeof(CreateSessionResult))]
[XmlInclude(typeof(GetOAuthProvidersResult))]
[XmlInclude(typeof(ShareItemsResult))]
[XmlInclude(typeof(ShareExternalResult))]
[XmlInclude(typeof(ShareInternalResult))]
[XmlInclude(typeof(ShareExtendResult))]
[XmlInclude(typeof(CreateUploadRequestResult))]
[XmlInclude(typeof(GetUploadRequestsResult))]
[XmlInclude(typeof(GetUsersFromGroupResult))]
[XmlInclude(typeof(GetUsersToShareResult))]
[XmlInclude(typeof(GetRecipientListResult))]
[XmlInclude(typeof(GetSharedListResult))]
[XmlInclude(typeof(GetSharedStoragesResult))]
[XmlInclude(typeof(GetDistinctSharedStoragesResult))]
[XmlInclude(typeof(ZipFilesResult))]
[XmlInclude(typeof(GetOperationStatusResult))]
[XmlInclude(typeof(GetOperationResultResult))]
[XmlInclude(typeof(GetShareThumbnailInfoResult))]
[XmlInclude(typeof(GetSharedPathResult))]
[XmlInclude(typeof(GetDocumentTagsResult))]
[XmlInclude(typeof(GetCheckedOutFilesResult))]
[XmlInclude(typeof(GetFavoritesResult))]
[XmlInclude(typeof(ValidateRecipientsResult))]
public class ESResult
{
    public int ResultCode { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorDetails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class YesNoResult : ESResult
{
    public bool Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class IntegerResult : ESResult
{
    public int Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
[XmlInclude(typeof(CompleteOAuthLoginResult))]
public class LoginResult : ESResult
{
    public string Result { get; set; }
    public string UserFullname { get; set; }
    public string SecretToken { get; set; }
    public bool SupportUniversalSearch { get; set; }
    public bool SupportFavorites { get; set; }
    public bool WebEditingEnabled { get; set; }
    public bool SupportTrackChanges { get; set; }
    public bool SupportWorkflows { get; set; }
    public bool SupportUploadRequestsOnCommonDrives { get; set; }
    public bool SupportMergeFolders { get; set; }
    public bool SupportCopyFromShared { get; set; }
    public bool SupportEditShareNumberOfDownloads { get; set; }
    public bool SupportBackups { get; set; }
    public bool SupportCheckOutQuickAccess { get; set; }
    public bool SupportFolderSize { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CompleteOAuthLoginResult : LoginResult
{
    public string ServerKey { get; set; }
    public string OAuthKey { get; set; }
    public string UserPrincipalName { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateSessionResult : ESResult
{
    public string Result { get; set; }
    public string Key { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetOAuthProvidersResult : ESResult
{
    public ESOAuthProviderInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareItemsResult : ESResult
{
    public string[] Links { get; set; }
    public string[] SingleLinks { get; set; }
    public string[] ESSingleLinks { get; set; }
    public string[] Errors { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareExternalResult : ESResult
{
    public string[] Links { get; set; }
    public string[] SingleLinks { get; set; }
    public string[] Errors { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareInternalResult : ESResult
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareExtendResult : ESResult
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CreateUploadRequestResult : ESResult
{
    public string FolderPath { get; set; }
    public string[] Errors { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUploadRequestsResult : ESResult
{
    public UploadRequest[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUsersFromGroupResult : ESResult
{
    public UserToShare[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetUsersToShareResult : ESResult
{
    public UserToShare[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetRecipientListResult : ESResult
{
    public UserToShare[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedListResult : ESResult
{
    public FileProperty[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedStoragesResult : ESResult
{
    public SharedStorage[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDistinctSharedStoragesResult : ESResult
{
    public DistinctSharedStorage[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ZipFilesResult : ESResult
{
    public string Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetOperationStatusResult : ESResult
{
    public OperationStatus Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetOperationResultResult : ESResult
{
    public OperationResult Result { get; set; }
    public ESFileInfo ResultFileInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetShareThumbnailInfoResult : ESResult
{
    public GetShareThumbnailItemResult[] ShareThumbnails { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetSharedPathResult : ESResult
{
    public int DriveId { get; set; }
    public string DriveName { get; set; }
    public string Path { get; set; }
    public bool IsShared { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetDocumentTagsResult : ESResult
{
    public DocumentTagCategory[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetCheckedOutFilesResult : ESResult
{
    public CheckedOutUserFileInfo[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class GetFavoritesResult : ESResult
{
    public FavoriteItem[] Items { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FileProperty
{
    public string share_id { get; set; }
    public string file_name { get; set; }
    public long file_size { get; set; }
    public DateTime file_modified { get; set; }
    public string link { get; set; }
    public string isFolder { get; set; }
    public string isExternal { get; set; }
    public int folderId { get; set; }
    public string owner { get; set; }
    public string ownerEmail { get; set; }
    public int owner_id { get; set; }
    public string ownerFullName { get; set; }
    public int recipientId { get; set; }
    public string recipientNumber { get; set; }
    public string mobileNumber { get; set; }
    public DateTime shared_at { get; set; }
    public DateTime expire_at { get; set; }
    public bool noExpiry { get; set; }
    public Guid shareGroup { get; set; }
    public string groupName { get; set; }
    public int groupMembers { get; set; }
    public ShareMode mode { get; set; }
    public bool notifications { get; set; }
    public NotificationState notificationState { get; set; }
    public ViewSupportStatus viewSupportStatus { get; set; }
    public ShareRecipientType recipientType { get; set; }
    public int numberOfDownload { get; set; }
    public int remainingDownloads { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ExternalRecipient
{
    public int RecipientId { get; set; }
    public string Email { get; set; }
    public string Fullname { get; set; }
    public string Mobile { get; set; }
    public RecipientType RecipientType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareFileInfo
{
    public string DocumentUrl { get; set; }
    public long FileSize { get; set; }
    public DateTime LastModifiedDateTime { get; set; }
    public long LastModifiedUnixTime { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareRecipientInfo
{
    public int UserId { get; set; }
    public string Email { get; set; }
    public string Fullname { get; set; }
    public string Mobile { get; set; }
    public bool IsExternal { get; set; }
    public RecipientType RecipientType { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareInfoToUpdate
{
    public int ShareId { get; set; }
    [XmlElement(IsNullable=true)]
    public DateTime? ExpireDate { get; set; }
    public bool NoExpiry { get; set; }
    public bool OtpRequired { get; set; }
    public NotificationState Notifications { get; set; }
    [XmlElement(IsNullable=true)]
    public int? NumberOfDownload { get; set; }
    public ExternalRecipient Recipient { get; set; }
    public bool SendAllNotifications { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareStorageRecipient
{
    public int UserId { get; set; }
    public int RecipientId { get; set; }
    public string Email { get; set; }
    public string Fullname { get; set; }
    public string Mobile { get; set; }
    public SharedStorageRecipientType RecipientType { get; set; }
    public StoragePermissionType[] Permissions { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateSharedStorage
{
    public int SharedStorageId { get; set; }
    public StoragePermissionType[] Permissions { get; set; }
    public ExternalRecipient ExternalUserInfo { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class CheckedOutUserFileInfo
{
    public string Name { get; set; }
    public string Url { get; set; }
    public long Size { get; set; }
    public DateTime ModifiedAt { get; set; }
    public string Location { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
    public DateTime CheckedOutAt { get; set; }
    public bool IsEditOnlineSupported { get; set; }
    public ViewSupportStatus ViewSupportStatus { get; set; }
    public DocumentTag[] Tags { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ESOAuthProviderInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Logo { get; set; }
    public string Url { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UserToShare
{
    public int UserId { get; set; }
    public string Username { get; set; }
    public string Fullname { get; set; }
    public string Email { get; set; }
    public string Mobile { get; set; }
    public bool IsExternal { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class SharedStorageRecipientInfo : RecipientInfo
{
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UploadRequestToUpdate
{
    public int UploadRequestId { get; set; }
    public ExternalRecipient Recipient { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class UpdateSettings
{
    public DateTime ExpireDate { get; set; }
    public bool NoExpiry { get; set; }
    public bool OtpRequired { get; set; }
    public bool SendAllNotifications { get; set; }
    public bool DoNotSendEmails { get; set; }
    public NotificationState Notifications { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ZipSharedFileInfo
{
    public int ShareID { get; set; }
    public string[] FileList { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ShareItemThumbnailRequest
{
    public int ShareId { get; set; }
    public string[] Files { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class FavoriteItem
{
    public int FavoriteId { get; set; }
    public string Name { get; set; }
    public string FileName { get; set; }
    public string URL { get; set; }
    public string Location { get; set; }
    public bool IsFolder { get; set; }
    public long Size { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime ItemModifiedDate { get; set; }
    public bool IsEditOnlineSupported { get; set; }
    public ViewSupportStatus ViewSupportStatus { get; set; }
    public DocumentTag[] Tags { get; set; }
    public ESDriveInfo DriveInfo { get; set; }
    [XmlElement(IsNullable=true)]
    public int? FolderId { get; set; }
    public bool IsStorage { get; set; }
    public DateTime UpdatedAt { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum StorageAccess
{
    NotApplicable,
    NoAccess,
    Reader,
    Contributor,
    Author,
    Owner,
    Viewer,
    OwnWrite,
    ViewOnly,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum StoragePermissionType
{
    Read,
    Write,
    Delete,
    Owner,
    Viewer,
    Download,
    Edit,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum TrackAction
{
    None,
    Rename,
    Delete,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum UploadRequestStatus
{
    Active,
    Pending,
    Purging,
    purging,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum WorkflowType
{
    Approval,
    Permission,
    ManageFolder,
    ShareManageFolder,
    Wdss1,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum WorkflowCompletionType
{
    All,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ThumbnailStatusEnum
{
    None,
    Available,
    Generating,
    Ready,
    InProcessing,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum HTTPResponseType
{
    XML,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum OtpFormatType
{
    Numeric,
    String,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum PolicyNotificationState
{
    DoNotSend,
    Enabled,
    SendAll,
    SendCompletedOnly,
    SendOneTime,
    AlwaysSend,
    Hide,
    Default_Off,
    Default_On,
    Default_Custom,
    None,
    Closed,
    Suppress,
    ForceEnableNotification,
    ForceDisableNotification,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum NotificationState
{
    None,
    DoNotSend,
    SendOneTime,
    SendAll,
    Custom,
    Pending,
    Sent,
    Disabled,
    NotificationsOnly,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ShareRecipientType
{
    Public,
    Specific,
    Registered,
    External,
    USER,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum SharedStorageRecipientType
{
    None,
    User,
    Group,
    InternalUser,
    ExternalUser,
    ExternalGroup,
    Contact,
    AnonymousLink,
    UnknownUser,
    CustomUrl,
    GenericUrl,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum RecipientType
{
    None,
    User,
    Group,
    External,
    ExternalUser,
    ExternalGroup,
    Internal,
    Internal_Group,
    External_Group,
    Contact,
    GroupOrUser,
    ShareRecipient,
    UserMode,
    ExternalToInternal,
    PotentialUserToInternal,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum RecipientStatus
{
    None,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum OperationState
{
    Active,
    Queue,
    Process,
    Pending,
    Completed,
    Ok,
    Failed,
    Error,
    Error_Unknown,
    Aborted,
    Deleted,
    NotFound,
    Need_User_Input,
    Retrying,
    Revoked,
    Blocked_In_ERP,
    InProgress,
    Cancelled,
    Expired,
    OperationFailed,
    WaitInput,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum OperationType
{
    FileCopy,
    FileMove,
    DirMove,
    Copy,
    LongPath,
    LongPathDownload,
    VersionRollback,
    RecoverTag,
    AVScan,
    BgAction,
    GmailFileUpload,
    ImportPart2Forward,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum URRestriction
{
    None,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum LicenseEditionType
{
    None,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ShareMode
{
    View,
    Update,
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, DebuggerStepThrough, DesignerCategory("code"), XmlType(Namespace="http://tempuri.org/")]
public class ValidateRecipientsResult : ESResult
{
    public RecipientResult[] Result { get; set; }
}

[GeneratedCode("System.Xml", "4.8.9032.0"), Serializable, XmlType(Namespace="http://tempuri.org/")]
public enum ViewSupportStatus
{
    NotSupported,
    ViewAsIs,
    ConvertAndView,
    Supported,
    Unknown,
}

#pragma warning restore CS1591
