using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    /// <summary>
    /// Operations of the service's web API; item paths are escaped as one segment and decoded
    /// again by ApiClient.PrepareRequest.
    /// </summary>
    public abstract partial class EswsClient
    {
        #region User

        public virtual Task<RefreshTokenSecureResult> UserLoginRefreshAsync(CancellationToken cancellationToken)
        {
            return SendAsync<RefreshTokenSecureResult>("POST", "user/login/refresh", null, cancellationToken);
        }

        public virtual Task<YesNoResult> UserLoginSignOutAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "user/login/signOut", null, cancellationToken);
        }

        public virtual Task<GetOAuthConfigResult> UserLoginOauthConfigAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetOAuthConfigResult>("GET", "user/login/oauth/config", null, cancellationToken);
        }

        public virtual Task<UserProfileModel> UserProfileAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<UserProfileModel>("GET", "user/profile", null, cancellationToken);
        }

        public virtual Task<UserSystemSettingsModel> UserSettingsAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<UserSystemSettingsModel>("GET", "user/settings", null, cancellationToken);
        }

        public virtual Task<UserDataInfoModel> UserDataAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<UserDataInfoModel>("GET", "user/data", null, cancellationToken);
        }

        public virtual Task<GetUserDrivesResult> UserDrivesAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUserDrivesResult>("GET", "user/drives", null, cancellationToken);
        }

        #endregion

        #region Drive items

        private string Items(string driveId, string operation, string path)
        {
            return "drive/" + Segment(driveId) + "/items/" + operation + (path == null ? "" : "/" + Segment(path));
        }

        public virtual Task<DriveItemsResult> DriveItemsListAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemsResult>("GET", Items(driveId, "list", path), null, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsInfoAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("GET", Items(driveId, "info", path), null, cancellationToken);
        }

        public virtual Task<DriveItemChangesResult> DriveItemsChangesAsync(string driveId, string path, int? sinceEventId, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemChangesResult>("GET", Items(driveId, "changes", path) + Query(("sinceEventId", sinceEventId)), null, cancellationToken);
        }

        public virtual Task<DriveItemsResult> DriveItemsCopymoveAsync(string driveId, CopyMoveItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemsResult>("POST", Items(driveId, "copymove", null), body, cancellationToken);
        }

        public virtual Task<DeleteDriveItemsResult> DriveItemsDeleteAsync(string driveId, string path, DeleteDriveItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DeleteDriveItemsResult>("POST", Items(driveId, "delete", path), body, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsFolderAsync(string driveId, string path, CreateFolderModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("POST", Items(driveId, "folder", path), body, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsDocumentsAsync(string driveId, string path, CreateNewDocumentModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("POST", Items(driveId, "documents", path), body, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsCheckoutPostAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("POST", Items(driveId, "checkout", path), null, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsCheckoutPutAsync(string driveId, string path, CheckInDriveFileModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("PUT", Items(driveId, "checkout", path), body, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsCheckoutDeleteAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("DELETE", Items(driveId, "checkout", path), null, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsUploadAsync(string driveId, string path, FileParameter file, global::System.DateTime? lastModified, IEnumerable<int> documentTagIds, IEnumerable<int> clearTagCategories, bool? isDelta, bool? isFileSignature, long? fileSize, string md5Hash, CancellationToken cancellationToken = default)
        {
            var content = Multipart(file, ("lastModified", lastModified), ("documentTagIds", documentTagIds), ("clearTagCategories", clearTagCategories),
                ("isDelta", isDelta), ("isFileSignature", isFileSignature), ("fileSize", fileSize), ("md5Hash", md5Hash));
            return SendContentAsync<DriveItemResult>("POST", Items(driveId, "upload", path), content, cancellationToken);
        }

        public virtual Task<UploadFilePartResult> DriveItemsPartialUploadPostAsync(string driveId, string path, FileParameter file, int? partSize, long? fileSize, long? rangeFrom, long? rangeTo, CancellationToken cancellationToken = default)
        {
            var content = Multipart(file, ("partSize", partSize), ("fileSize", fileSize), ("rangeFrom", rangeFrom), ("rangeTo", rangeTo));
            return SendContentAsync<UploadFilePartResult>("POST", Items(driveId, "partial/upload", path), content, cancellationToken);
        }

        public virtual Task<FilePartsResult> DriveItemsPartialUploadGetAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<FilePartsResult>("GET", Items(driveId, "partial/upload", path), null, cancellationToken);
        }

        public virtual Task<DriveItemResult> DriveItemsPartialFinishAsync(string driveId, string path, CommitFilePartsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemResult>("POST", Items(driveId, "partial/finish", path), body, cancellationToken);
        }

        public virtual Task<YesNoResult> DriveItemsPartialDeleteAsync(string driveId, string path, DeleteDriveUncommitedUploadsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", Items(driveId, "partial/delete", path), body, cancellationToken);
        }

        public virtual Task<FolderSizeResult> DriveItemsSizeAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<FolderSizeResult>("GET", Items(driveId, "size", path), null, cancellationToken);
        }

        public virtual Task<YesNoResult> DriveItemsCopyFromSharedInAsync(string driveId, string path, CopySharedInItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", Items(driveId, "copyFromSharedIn", path), body, cancellationToken);
        }

        public virtual Task<GetItemsSharePolicyResult> DriveItemsPolicyAsync(string driveId, string path, GetItemsSharePolicyModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetItemsSharePolicyResult>("POST", Items(driveId, "policy", path), body, cancellationToken);
        }

        public virtual Task<PreviewUrlResult> DriveItemsViewAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<PreviewUrlResult>("GET", Items(driveId, "view", path), null, cancellationToken);
        }

        public virtual Task<ESResult> DriveItemsDownloadPostAsync(string driveId, string path, ZipItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<ESResult>("POST", Items(driveId, "download", path), body, cancellationToken);
        }

        #endregion

        #region Versions, check-outs, favourites, history, recycle bin, search

        public virtual Task<GetDriveFileVersionsResult> VersionsListAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetDriveFileVersionsResult>("GET", "versions/" + Segment(driveId) + "/list/" + Segment(path), null, cancellationToken);
        }

        public virtual Task<YesNoResult> VersionsRestoreAsync(string driveId, string path, string version, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "versions/" + Segment(driveId) + "/restore/" + Segment(path) + Query(("version", version)), null, cancellationToken);
        }

        public virtual Task<GetUserCheckedOutFilesResult> CheckoutAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUserCheckedOutFilesResult>("GET", "checkout", null, cancellationToken);
        }

        public virtual Task<GetFavouriteItemsResult> FavouritesGetAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetFavouriteItemsResult>("GET", "favourites", null, cancellationToken);
        }

        public virtual Task<CreateFavouriteItemsResult> FavouritesPostAsync(CreateFavouriteItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<CreateFavouriteItemsResult>("POST", "favourites", body, cancellationToken);
        }

        public virtual Task<YesNoResult> FavouritesDeleteAsync(DeleteFavouriteItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("DELETE", "favourites", body, cancellationToken);
        }

        public virtual Task<GetHistoryResult> HistoryAsync(bool? useLimit, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetHistoryResult>("GET", "history" + Query(("useLimit", useLimit)), null, cancellationToken);
        }

        public virtual Task<YesNoResult> HistoryClearAsync(HistoryClearModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "history/clear", body, cancellationToken);
        }

        public virtual Task<GetDriveRecycleBinItemsResult> RecycleBinAsync(string driveId, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetDriveRecycleBinItemsResult>("GET", "recycleBin/" + Segment(driveId), null, cancellationToken);
        }

        public virtual Task<YesNoResult> RecycleBinDeleteAsync(string driveId, DeleteRecycleBinItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "recycleBin/" + Segment(driveId) + "/delete", body, cancellationToken);
        }

        public virtual Task<DriveItemsResult> RecycleBinRestoreAsync(string driveId, RestoreRecycleBinItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<DriveItemsResult>("POST", "recycleBin/" + Segment(driveId) + "/restore", body, cancellationToken);
        }

        public virtual Task<SearchForDriveItemsResult> SearchAsync(SearchForDriveItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<SearchForDriveItemsResult>("POST", "search", body, cancellationToken);
        }

        public virtual Task<GetDocumentTagsResult> TagsAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetDocumentTagsResult>("GET", "tags", null, cancellationToken);
        }

        #endregion

        #region Monitors

        public virtual Task<MonitorItemsResult> MonitorsGetAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<MonitorItemsResult>("GET", "monitors", null, cancellationToken);
        }

        public virtual Task<MonitorItemResult> MonitorsGetAsync(int monitorItemId, CancellationToken cancellationToken = default)
        {
            return SendAsync<MonitorItemResult>("GET", "monitors/" + Segment(monitorItemId), null, cancellationToken);
        }

        public virtual Task<MonitorItemsResult> MonitorsCreateAsync(CreateMonitorItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<MonitorItemsResult>("POST", "monitors/create", body, cancellationToken);
        }

        public virtual Task<YesNoResult> MonitorsUpdateAsync(UpdateMonitorItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "monitors/update", body, cancellationToken);
        }

        public virtual Task<YesNoResult> MonitorsDeleteAsync(DeleteMonitorItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "monitors/delete", body, cancellationToken);
        }

        public virtual Task<MonitorActivityResult> MonitorsActivityAsync(int? driveItemTrackId, int? driveItemId, int? userId, int? driveId, string search, Action? action,
            global::System.DateTime? dateFrom, global::System.DateTime? dateTo, Field? field, SortType? sortType, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            var query = Query(("driveItemTrackId", driveItemTrackId), ("driveItemId", driveItemId), ("userId", userId), ("driveId", driveId), ("search", search), ("action", action),
                ("dateFrom", dateFrom), ("dateTo", dateTo), ("field", field), ("sortType", sortType), ("pageNumber", pageNumber), ("pageSize", pageSize));
            return SendAsync<MonitorActivityResult>("GET", "monitors/activity" + query, null, cancellationToken);
        }

        #endregion

        #region Shares, shared paths, recipients

        public virtual Task<SharedOutItemsResult> SharedShareAsync(ShareItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<SharedOutItemsResult>("POST", "shared/share", body, cancellationToken);
        }

        public virtual Task<YesNoResult> SharedUpdateAsync(UpdateSharedItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "shared/update", body, cancellationToken);
        }

        public virtual Task<YesNoResult> SharedUnshareAsync(UnshareItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "shared/unshare", body, cancellationToken);
        }

        public virtual Task<YesNoResult> SharedResendAsync(ResendShareNotificationsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "shared/resend", body, cancellationToken);
        }

        public virtual Task<SharedInItemsResult> SharedInAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<SharedInItemsResult>("GET", "sharedIn", null, cancellationToken);
        }

        public virtual Task<SharedInSubItemsResult> SharedInListAsync(int shareId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<SharedInSubItemsResult>("GET", "sharedIn/" + Segment(shareId) + "/list/" + Segment(path), null, cancellationToken);
        }

        public virtual Task<PreviewUrlResult> SharedInViewAsync(int shareId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<PreviewUrlResult>("GET", "sharedIn/" + Segment(shareId) + "/view/" + Segment(path), null, cancellationToken);
        }

        public virtual Task<ESResult> SharedInDownloadPostAsync(ZipSharedInItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<ESResult>("POST", "sharedIn/download", body, cancellationToken);
        }

        public virtual Task<SharedOutItemsResult> SharedOutGetAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<SharedOutItemsResult>("GET", "sharedOut", null, cancellationToken);
        }

        public virtual Task<SharedOutItemsResult> SharedOutGetAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<SharedOutItemsResult>("GET", "sharedOut/" + Segment(driveId) + "/" + Segment(path), null, cancellationToken);
        }

        public virtual Task<ESResult> SharedOutDownloadAsync(ZipSharedOutItemsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<ESResult>("POST", "sharedOut/download", body, cancellationToken);
        }

        public virtual Task<CreateSharedPathResult> SharedPathsPostAsync(CreateSharedPathModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<CreateSharedPathResult>("POST", "sharedPaths", body, cancellationToken);
        }

        public virtual Task<GetSharedPathResult> SharedPathsGetAsync(global::System.Guid sharedPathId, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetSharedPathResult>("GET", "sharedPaths/" + Segment(sharedPathId), null, cancellationToken);
        }

        public virtual Task<RecipientsResult> RecipientsGetAsync(string driveId, string query, IEnumerable<Anonymous> types, CancellationToken cancellationToken = default)
        {
            return SendAsync<RecipientsResult>("GET", "recipients" + Query(("driveId", driveId), ("query", query), ("types", types)), null, cancellationToken);
        }

        #endregion

        #region Upload requests, managed folders

        public virtual Task<UploadRequestsResult> UploadRequestsGetAsync(string session, bool? all = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<UploadRequestsResult>("GET", "uploadRequests" + Query(("session", session), ("all", all)), null, cancellationToken);
        }

        public virtual Task<UploadRequestsResult> UploadRequestsCreateAsync(CreateUploadRequestModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<UploadRequestsResult>("POST", "uploadRequests/create", body, cancellationToken);
        }

        public virtual Task<YesNoResult> UploadRequestsUpdateAsync(UpdateUploadRequestModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "uploadRequests/update", body, cancellationToken);
        }

        public virtual Task<YesNoResult> UploadRequestsDeleteAsync(DeleteUploadRequestModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "uploadRequests/delete", body, cancellationToken);
        }

        public virtual Task<YesNoResult> UploadRequestsResendAsync(ResendUploadRequestNotificationsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", "uploadRequests/resend", body, cancellationToken);
        }

        public virtual Task<ESResult> UploadRequestsDownloadAsync(ZipUploadRequestsFoldersModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<ESResult>("POST", "uploadRequests/download", body, cancellationToken);
        }

        private string ManagedFolders(string driveId, string operation, string path)
        {
            return "managedFolders/" + Segment(driveId) + "/" + operation + (path == null ? "" : "/" + Segment(path));
        }

        public virtual Task<ManagedFoldersResult> ManagedFoldersAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<ManagedFoldersResult>("GET", "managedFolders", null, cancellationToken);
        }

        public virtual Task<ManagedFolderResult> ManagedFoldersInfoAsync(string driveId, string path, CancellationToken cancellationToken = default)
        {
            return SendAsync<ManagedFolderResult>("GET", ManagedFolders(driveId, "info", path), null, cancellationToken);
        }

        public virtual Task<YesNoResult> ManagedFoldersUpdateAsync(string driveId, string path, ManageFolderModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", ManagedFolders(driveId, "update", path), body, cancellationToken);
        }

        public virtual Task<YesNoResult> ManagedFoldersDeleteAsync(string driveId, string path, DeleteManagedFolderPermissionsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", ManagedFolders(driveId, "delete", path), body, cancellationToken);
        }

        public virtual Task<YesNoResult> ManagedFoldersResendAsync(string driveId, string path, ResendManageFolderNotificationsModel body, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("POST", ManagedFolders(driveId, "resend", path), body, cancellationToken);
        }

        public virtual Task<YesNoResult> ManagedFoldersMyAsync(string driveId, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("DELETE", ManagedFolders(driveId, "my", null), null, cancellationToken);
        }

        #endregion

        #region Background operations, updates

        public virtual Task<GetUserOperationResult> OperationsGetAsync(string operationId, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUserOperationResult>("GET", "operations/" + Segment(operationId), null, cancellationToken);
        }

        public virtual Task<YesNoResult> OperationsPatchAsync(string operationId, CancellationToken cancellationToken = default)
        {
            return SendAsync<YesNoResult>("PATCH", "operations/" + Segment(operationId), null, cancellationToken);
        }

        public virtual Task<GetUserOperationOutcomeResult> OperationsResultAsync(string operationId, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUserOperationOutcomeResult>("GET", "operations/" + Segment(operationId) + "/result", null, cancellationToken);
        }

        public virtual Task<GetUpdatesResult> UpdatesAsync(string applicationId, int? channelId, CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUpdatesResult>("GET", "updates/" + Segment(applicationId) + Query(("channelId", channelId)), null, cancellationToken);
        }

        public virtual Task<GetUpdateChannelsResult> UpdatesChannelsAsync(CancellationToken cancellationToken = default)
        {
            return SendAsync<GetUpdateChannelsResult>("GET", "updates/channels", null, cancellationToken);
        }

        #endregion
    }
}
