using System;
using System.Collections.Generic;
using System.IO;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    public enum BaseDriveItemPreviewModelFileViewSupportStatus
    {
        _0 = 0,
        _1 = 1,
        _2 = 2,
    }

    public enum DriveItemModelFileRequestFolderStatus
    {
        _0 = 0,
        _1 = 1,
    }

    public enum DriveItemChangeModelEventAction
    {
        _0 = 0,
        _1 = 1,
        _2 = 2,
    }

    /// <summary>Name, place, size and times of a file or folder.</summary>
    public class BaseDriveItemModel
    {
        public string Url { get; set; }

        public string Name { get; set; }

        public DateTimeOffset Modified { get; set; }

        public DateTimeOffset Created { get; set; }

        public bool IsDirectory { get; set; }

        public long Size { get; set; }

        public string FileType { get; set; }
    }

    public class BaseDriveItemPreviewModel : BaseDriveItemModel
    {
        public bool IsThumbnailsSupported { get; set; }

        public BaseDriveItemPreviewModelFileViewSupportStatus FileViewSupportStatus { get; set; }
    }

    /// <summary>An item listed outside its folder, together with the drive it lives in.</summary>
    public class ForeignDriveItemModel : BaseDriveItemPreviewModel
    {
        public string DriveId { get; set; }

        public IEnumerable<DriveItemTagModel> Tags { get; set; }

        public bool IsEditOnlineSupported { get; set; }
    }

    public class DriveItemCheckOutModel
    {
        public bool IsLocked { get; set; }

        public string CheckedOutBy { get; set; }

        public DateTimeOffset CheckedOutAt { get; set; }
    }

    public class DriveItemTagModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int CategoryId { get; set; }
    }

    public class DriveItemModel : BaseDriveItemPreviewModel
    {
        public IEnumerable<DriveItemTagModel> Tags { get; set; }

        public bool IsEditOnlineSupported { get; set; }

        public DriveItemCheckOutModel CheckOut { get; set; }

        public bool IsShared { get; set; }

        public bool IsManaged { get; set; }

        public string ModifiedBy { get; set; }

        public int? FavoriteId { get; set; }

        public int? MonitorReferenceId { get; set; }

        public int? WorkflowShareApprovalId { get; set; }

        public int? WorkflowPermissionApprovalId { get; set; }

        public DriveItemModelFileRequestFolderStatus? FileRequestFolderStatus { get; set; }
    }

    public class DriveItemsResult : ESResult
    {
        public IEnumerable<DriveItemModel> Result { get; set; }
    }

    public class DriveItemResult : ESResult
    {
        public DriveItemModel Result { get; set; }

        public int? EventId { get; set; }
    }

    public class DriveItemChangeModel : BaseDriveItemModel
    {
        public int? EventId { get; set; }

        public DateTimeOffset? EventDate { get; set; }

        public string EventUser { get; set; }

        public DriveItemChangeModelEventAction EventAction { get; set; }

        public string OldUrl { get; set; }
    }

    public class DriveItemChangesResult : ESResult
    {
        public int? LastEventId { get; set; }

        public IEnumerable<DriveItemChangeModel> Result { get; set; }
    }

    public class CopyMoveItemInfo
    {
        public string SourcePath { get; set; }

        public string DestinationPath { get; set; }
    }

    public class CopyMoveItemsModel
    {
        public string DestinationDriveId { get; set; }

        public bool IsMove { get; set; }

        public bool IsUserConfirmed { get; set; }

        public IEnumerable<CopyMoveItemInfo> Items { get; set; }
    }

    public class DeleteDriveItemsModel
    {
        public bool IsUserConfirmed { get; set; }

        public IEnumerable<string> Items { get; set; }
    }

    public class PromptModel
    {
        public string Message { get; set; }
    }

    /// <summary>Prompts hold, per item, what the user must confirm before the delete goes on.</summary>
    public class DeleteDriveItemsResult : ESResult
    {
        public IDictionary<string, IEnumerable<PromptModel>> Prompts { get; set; }
    }

    public class CreateFolderModel
    {
        public string Name { get; set; }
    }

    public class CreateNewDocumentModel
    {
        public string DocumentKey { get; set; }

        public IEnumerable<int> DocumentTagIds { get; set; }

        public IEnumerable<int> ClearTagCategories { get; set; }
    }

    public class CheckInDriveFileModel
    {
        public string Notes { get; set; }

        public bool RetainCheckOut { get; set; }
    }

    /// <summary>A stream sent as the file part of a multipart upload.</summary>
    public class FileParameter
    {
        public FileParameter(Stream data, string fileName)
        {
            Data = data;
            FileName = fileName;
        }

        public Stream Data { get; private set; }

        public string FileName { get; private set; }
    }

    public class FileResult : ESResult
    {
    }

    public class FilePartModel
    {
        public int Number { get; set; }

        public string MD5Hash { get; set; }
    }

    public class UploadFilePartResult : ESResult
    {
        public FilePartModel Result { get; set; }
    }

    public class FilePartsResult : ESResult
    {
        public IEnumerable<FilePartModel> Result { get; set; }
    }

    public class CommitFilePartsModel
    {
        public string FileName { get; set; }

        public int PartSize { get; set; }

        public DateTimeOffset LastModified { get; set; }

        public bool IsDelta { get; set; }

        public bool IsFileSignature { get; set; }

        public IEnumerable<FilePartModel> FileParts { get; set; }

        public IEnumerable<int> DocumentTagIds { get; set; }

        public IEnumerable<int> ClearTagCategories { get; set; }
    }

    public class DeleteDriveUncommitedUploadsModel
    {
    }

    public class FolderSizeResult : ESResult
    {
        public long Size { get; set; }
    }

    public class CopySharedInItemInfoModel
    {
        public int ShareId { get; set; }

        public IEnumerable<string> Items { get; set; }
    }

    public class CopySharedInItemsModel
    {
        public IEnumerable<CopySharedInItemInfoModel> Items { get; set; }
    }

    public class GetItemsSharePolicyModel
    {
        public IEnumerable<string> Items { get; set; }

        public bool ValidateIsShareEnabled { get; set; }
    }

    public class GetItemsSharePolicyResult : ESResult
    {
        public UserDriveSharePolicyModel Result { get; set; }

        public IEnumerable<string> OtpFormats { get; set; }
    }

    public class PreviewUrlResult : ESResult
    {
        public string PreviewUrl { get; set; }
    }

    public class ZipItemsModel
    {
        public string ZipName { get; set; }

        public IEnumerable<string> Items { get; set; }
    }

    public class DriveFileVersionModel
    {
        public string Version { get; set; }

        public DateTimeOffset Created { get; set; }

        public DateTimeOffset Modified { get; set; }

        public long Size { get; set; }

        public string Owner { get; set; }

        public string Notes { get; set; }

        public bool IsCurrent { get; set; }

        public bool IsCheckedOut { get; set; }
    }

    public class GetDriveFileVersionsResult : ESResult
    {
        public IEnumerable<DriveFileVersionModel> Result { get; set; }
    }

    public class UserCheckedOutFileModel : ForeignDriveItemModel
    {
        public DateTimeOffset CheckedOutAt { get; set; }
    }

    public class GetUserCheckedOutFilesResult : ESResult
    {
        public IEnumerable<UserCheckedOutFileModel> Result { get; set; }
    }

    public class FavouriteItemModel : ForeignDriveItemModel
    {
        public int FavoriteItemId { get; set; }
    }

    public class GetFavouriteItemsResult : ESResult
    {
        public IEnumerable<FavouriteItemModel> Result { get; set; }
    }

    public class CreateFavouriteItemsModel
    {
        public string DriveId { get; set; }

        public IEnumerable<string> Items { get; set; }
    }

    public class CreateFavouriteItemsResult : ESResult
    {
        public IEnumerable<FavouriteItemModel> Result { get; set; }
    }

    public class DeleteFavouriteItemsModel
    {
        public IEnumerable<int> FavouriteItemIds { get; set; }
    }

    public class HistoryItemModel : ForeignDriveItemModel
    {
        public int HistoryItemId { get; set; }

        public DateTimeOffset LastAccessedAt { get; set; }
    }

    public class GetHistoryResult : ESResult
    {
        public IEnumerable<HistoryItemModel> Result { get; set; }
    }

    public class HistoryClearModel
    {
        public bool ClearAll { get; set; }

        public IEnumerable<int> HistoryItemIds { get; set; }
    }

    public class RecycleBinItemModel : BaseDriveItemModel
    {
        public int Id { get; set; }

        public DateTimeOffset DeletedOn { get; set; }

        public string DeletedBy { get; set; }

        public IEnumerable<DriveItemTagModel> Tags { get; set; }
    }

    public class GetDriveRecycleBinItemsResult : ESResult
    {
        public IEnumerable<RecycleBinItemModel> Result { get; set; }
    }

    public class DeleteRecycleBinItemsModel
    {
        public bool RemoveAll { get; set; }

        public IEnumerable<int> RecycleBinItemIds { get; set; }
    }

    public class RestoreRecycleBinItemsModel
    {
        public bool Overwrite { get; set; }

        public IEnumerable<int> RecycleBinItemIds { get; set; }
    }

    public class SearchForDriveItemsModel
    {
        public string Query { get; set; }

        public string DriveId { get; set; }

        public string DrivePath { get; set; }

        public bool IsRecursive { get; set; }
    }

    public class SearchDriveItemModel : ForeignDriveItemModel
    {
        public DriveItemCheckOutModel CheckOut { get; set; }
    }

    public class SearchForDriveItemsResult : ESResult
    {
        public IEnumerable<SearchDriveItemModel> Result { get; set; }
    }

    public class TagModel
    {
        public int Id { get; set; }

        public int CategoryId { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }
    }

    public class TagCategoryModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsMandatory { get; set; }

        public IEnumerable<TagModel> Tags { get; set; }
    }

    public class GetDocumentTagsResult : ESResult
    {
        public IEnumerable<TagCategoryModel> Result { get; set; }
    }
}
