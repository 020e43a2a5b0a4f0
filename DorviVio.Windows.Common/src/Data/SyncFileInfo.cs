/*
 * Sync-event form of ESFileInfo that records the action, the acting user and the previous URL, and
 * can be built from a plain ESFileInfo. Its copy constructor reverses ESFileInfo(SyncFileInfo):
 * that one turns EventAction into the WasDeleted and WasRenamed flags, EventUser into Owner and
 * OldUrl into OldServerPath, and this one rebuilds them.
 */
namespace DorviVio.Windows.Common.Data
{
    public class SyncFileInfo : ESFileInfo
    {
        /// <summary>
        /// Gets or sets the event action.
        /// </summary>
        /// <value>The event action.</value>
        public SyncFileInfoAction EventAction { get; set; }
        /// <summary>
        /// Gets or sets the event user.
        /// </summary>
        /// <value>The event user.</value>
        public string EventUser { get; set; }
        /// <summary>
        /// Old UNC
        /// </summary>
        public string OldUrl{ get; set; }

        public SyncFileInfo()
        {
        }

        public SyncFileInfo(ESFileInfo f)
        {
            FileName = f.FileName;
            RelativePath = f.RelativePath;
            ServerPath = f.ServerPath;
            OldFileName = f.OldFileName;
            // OldRelativePath keeps the entry's previous relative path.
            OldRelativePath = f.OldRelativePath;
            // OldServerPath and OldUrl both take the source's old server path, so after conversion
            // either property gives the same value.
            OldServerPath = f.OldServerPath;
            OldUrl = f.OldServerPath;
            LocalSize = f.LocalSize;
            LocalTime = f.LocalTime;
            ServerSize = f.ServerSize;
            ServerTime = f.ServerTime;
            ServerCreationTime = f.ServerCreationTime;
            IsFolder = f.IsFolder;
            Owner = f.Owner;
            EventUser = f.Owner;
            WasDeleted = f.WasDeleted;
            WasRenamed = f.WasRenamed;
            EventId = f.EventId;
            EventTime = f.EventTime;
            // Delete takes priority over Rename, and no flag set gives Modify. For example, a
            // Rename event converted to ESFileInfo has WasRenamed true and WasDeleted false, so it
            // comes back as Rename. Any action other than Delete or Rename comes back as Modify.
            EventAction = (f.WasDeleted ? SyncFileInfoAction.Delete : (f.WasRenamed ? SyncFileInfoAction.Rename : SyncFileInfoAction.Modify));
            AFSNewUrl = f.AFSNewUrl;
            IsComplete = f.IsComplete;
            CheckedOutLock = f.CheckedOutLock;
            CheckOutBy = f.CheckOutBy;
            ModifiedBy = f.ModifiedBy;
            IsShared = f.IsShared;
            IsSharedAsDrive = f.IsSharedAsDrive;
            VersionsCount = f.VersionsCount;
            ViewSupportStatus = f.ViewSupportStatus;
            FRFolderStatus = f.FRFolderStatus;
            Tags = f.Tags;
            FavoriteId = f.FavoriteId;
            TrackChangesReferenceId = f.TrackChangesReferenceId;
            WorkflowReferenceId = f.WorkflowReferenceId;
            WorkflowPermissionReferenceId = f.WorkflowPermissionReferenceId;
            IsEditOnlineSupported = f.IsEditOnlineSupported;
        }
    }
}
