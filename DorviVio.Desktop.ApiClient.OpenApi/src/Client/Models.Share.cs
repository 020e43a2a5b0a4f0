using System;
using System.Collections.Generic;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    public enum RecipientModelType
    {
        User = 0,
        ExternalUser = 1,
        Group = 2,
        ExternalGroup = 3,
        External = 4,
        VirtualUser = 5,
        Registered = 6,
    }

    /// <summary>The kinds of recipient a recipient search is asked for.</summary>
    public enum Anonymous
    {
        User = 0,
        ExternalUser = 1,
        Group = 2,
        ExternalGroup = 3,
    }

    public class RecipientModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public RecipientModelType Type { get; set; }
    }

    public class RecipientsResult : ESResult
    {
        public IEnumerable<RecipientModel> Result { get; set; }
    }

    /// <summary>A recipient of a managed folder with the permissions given to it.</summary>
    public class PermissionRecipientModel : RecipientModel
    {
        public IEnumerable<permissions> Permissions { get; set; }

        public int PermissionId { get; set; }

        public bool IsUnderApproval { get; set; }

        public string OtpType { get; set; }
    }

    public enum NewShareOptionsModelShareMode
    {
        Share = 0,
        View = 1,
    }

    public class NewShareOptionsModel : ShareOptionsModel
    {
        public NewShareOptionsModelShareMode ShareMode { get; set; }

        public string Message { get; set; }
    }

    public class UpdateRecipientModel
    {
        public string Name { get; set; }

        public string Mobile { get; set; }
    }

    public class UpdateShareOptionsModel : ShareOptionsModel
    {
        public int ShareId { get; set; }

        public UpdateRecipientModel Recipient { get; set; }
    }

    public class UpdateSharedItemsModel
    {
        public IEnumerable<UpdateShareOptionsModel> Updates { get; set; }
    }

    public class UnshareItemsModel
    {
        public IEnumerable<int> SharedIds { get; set; }
    }

    public class ResendShareNotificationsModel
    {
        public IEnumerable<int> SharedIds { get; set; }
    }

    public class WorkflowItemBaseModel
    {
    }

    public class SharedOutZipItemInfoModel : SharedZipItemInfoModel
    {
    }

    public class SharedInZipItemInfoModel : SharedZipItemInfoModel
    {
    }

    public class ZipSharedInItemsModel
    {
        public string ZipName { get; set; }

        public IEnumerable<SharedInZipItemInfoModel> Items { get; set; }
    }

    public enum SharedInItemModelMode
    {
        Copy = 0,
        Drive = 1,
    }

    public enum SharedOutItemModelMode
    {
        Copy = 0,
        Drive = 1,
    }

    public enum SharedOutItemModelNotificationState
    {
        None = 0,
        Pending = 1,
        Sent = 2,
    }

    public enum SharedOutItemModelOtpType
    {
    }

    public enum ShareWorkflowApprovalModelMode
    {
    }

    public enum ShareOptionsModelNotificationState
    {
        DoNotSend = 0,
        SendOneTime = 1,
        AlwaysSend = 2,
    }

    public class SharedInItemsResult : ESResult
    {
        public IEnumerable<SharedInItemModel> Result { get; set; }
    }

    public class SharedInSubItemModel : BaseDriveItemPreviewModel
    {
    }

    public class SharedInSubItemsResult : ESResult
    {
        public IEnumerable<SharedInSubItemModel> Result { get; set; }
    }

    public class SharedOutItemsResult : ESResult
    {
        public IEnumerable<SharedOutItemModel> Result { get; set; }
    }

    public class CreateSharedPathModel
    {
        public string DriveId { get; set; }

        public string Path { get; set; }
    }

    public class CreateSharedPathResult : ESResult
    {
        public Guid Result { get; set; }

        public string Link { get; set; }
    }

    public class SharedPathModel
    {
        public string DriveId { get; set; }

        public string Url { get; set; }
    }

    public class GetSharedPathResult : ESResult
    {
        public SharedPathModel Result { get; set; }
    }

    public enum UploadRequestOptionsModelNotificationState
    {
        DoNotSend = 0,
        SendOneTime = 1,
        AlwaysSend = 2,
    }

    public enum UploadRequestModelNotificationState
    {
        DoNotSend = 0,
        FileCamera = 1,
        SMS = 2,
    }

    public enum UploadRequestModelStatus
    {
        Active = 0,
        Expired = 1,
    }

    public class UploadRequestModel
    {
        public int Id { get; set; }

        public string DriveId { get; set; }

        public string Url { get; set; }

        public string Session { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public DateTimeOffset? ExpireAt { get; set; }

        public bool NoExpiry { get; set; }

        public string FileExtensions { get; set; }

        public long FileSize { get; set; }

        public int NumberOfUpload { get; set; }

        public int TotalFiles { get; set; }

        public UploadRequestModelNotificationState NotificationState { get; set; }

        public UploadRequestModelStatus Status { get; set; }

        public RecipientModel Recipient { get; set; }
    }

    public class UploadRequestsResult : ESResult
    {
        public IEnumerable<UploadRequestModel> Result { get; set; }
    }

    public class CreateUploadRequestModel
    {
        public string DriveId { get; set; }

        public string Session { get; set; }

        public DateTimeOffset? ExpireAt { get; set; }

        public bool NoExpiry { get; set; }

        public string FileExtensions { get; set; }

        public long FileSizeLimit { get; set; }

        public int NumberOfUpload { get; set; }

        public bool IsOTPEnabled { get; set; }

        public string Message { get; set; }

        public UploadRequestOptionsModelNotificationState NotificationState { get; set; }

        public IEnumerable<RecipientModel> Recipients { get; set; }
    }

    public class UploadRequestToUpdateModel
    {
        public int UploadRequestId { get; set; }

        public RecipientModel RecipientInfo { get; set; }
    }

    public class UpdateUploadRequestModel
    {
        public string DriveId { get; set; }

        public string Session { get; set; }

        public DateTimeOffset? ExpireAt { get; set; }

        public bool NoExpiry { get; set; }

        public bool IsOTPEnabled { get; set; }

        public UploadRequestOptionsModelNotificationState NotificationState { get; set; }

        public IEnumerable<UploadRequestToUpdateModel> RequestToUpdate { get; set; }
    }

    public class DeleteUploadRequestModel
    {
        public IEnumerable<int> RequestsToDelete { get; set; }
    }

    public class ResendUploadRequestNotificationsModel
    {
        public IEnumerable<int> UploadRequestIds { get; set; }
    }

    /// <summary>A folder shared as a drive, with its recipients and limits.</summary>
    public class ManagedFolderModel : ForeignDriveItemModel
    {
        public IEnumerable<PermissionRecipientModel> Recipients { get; set; }

        public bool IsOTPEnabled { get; set; }

        public bool AutoDelete { get; set; }

        public int Capacity { get; set; }

        public long CapacityUsedBytes { get; set; }

        public long FileSizeLimit { get; set; }

        public IEnumerable<string> FileExtensions { get; set; }

        public bool IsFileExtensionsWhiteList { get; set; }

        public DateTimeOffset? ExpireAt { get; set; }

        public bool NoExpiry { get; set; }

        public DateTimeOffset SharedAt { get; set; }
    }

    public class ManagedFoldersResult : ESResult
    {
        public IEnumerable<ManagedFolderModel> Result { get; set; }
    }

    public class ManagedFolderResult : ESResult
    {
        public ManagedFolderModel Result { get; set; }
    }

    public class ManageFolderModel
    {
        public bool AutoDelete { get; set; }

        public int Capacity { get; set; }

        public IEnumerable<int> DocumentTagIds { get; set; }

        public DateTimeOffset? ExpireAt { get; set; }

        public bool NoExpiry { get; set; }

        public bool IsOTPEnabled { get; set; }

        public IEnumerable<PermissionRecipientModel> Recipients { get; set; }
    }

    public class DeleteManagedFolderPermissionsModel
    {
        public IEnumerable<int> PermissionIds { get; set; }
    }

    public class ResendManageFolderNotificationsModel
    {
        public IEnumerable<int> PermissionIds { get; set; }
    }
}
