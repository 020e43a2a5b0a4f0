using System;
using System.Collections.Generic;
using DorviVio.Windows.Common.EsStorage;
using System.Linq;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Data
{
    /// <summary>
    /// Common description of a local or server file or folder, used by synchronisation; it pairs
    /// local and server size and time.
    /// </summary>
    public class ESFileInfo
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the relative path assuming the specified drive is the root
        /// </summary>
        /// <value>The relative path.</value>
        public string RelativePath { get; set; }
        /// <summary>
        /// Gets or sets the server path.
        /// </summary>
        /// <value>The server path.</value>
        public string ServerPath { get; set; }
        /// <summary>
        /// Gets or sets the name of the old file.
        /// </summary>
        /// <value>The name of the old file.</value>
        public string OldFileName { get; set; }
        /// <summary>
        /// Gets or sets the relative path.
        /// </summary>
        /// <value>The old relative path.</value>
        public string OldRelativePath { get; set; }
        /// <summary>
        /// Gets or sets the server path.
        /// </summary>
        /// <value>The server path.</value>
        public string OldServerPath { get; set; }
        /// <summary>
        /// Gets or sets the size of the local file.
        /// </summary>
        /// <value>The size of the local file.</value>
        public long LocalSize { get; set; }
        /// <summary>
        /// Gets or sets the local file time.
        /// </summary>
        /// <value>The local file time.</value>
        public DateTime LocalTime { get; set; }
        /// <summary>
        /// Gets or sets the size of the server file.
        /// </summary>
        /// <value>The size of the server file.</value>
        [XmlElement("fileSize")]
        public long ServerSize { get; set; }
        /// <summary>
        /// Gets or sets the server file time.
        /// </summary>
        /// <value>The server file time.</value>
        public long ServerTime { get; set; }
        /// <summary>
        /// Creation time of server file
        /// </summary>
        public long ServerCreationTime { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is folder.
        /// </summary>
        /// <value><c>true</c> if this instance is folder; otherwise, <c>false</c>.</value>
        public bool IsFolder { get; set; }
        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public string Owner { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance was deleted.
        /// </summary>
        /// <value><c>true</c> if this instance was deleted; otherwise, <c>false</c>.</value>
        public bool WasDeleted { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance was renamed.
        /// </summary>
        /// <value><c>true</c> if this instance was renamed; otherwise, <c>false</c>.</value>
        public bool WasRenamed { get; set; }
        /// <summary>
        /// Gets or sets the event id.
        /// </summary>
        /// <value>The event id.</value>
        public long EventId { get; set; }
        /// <summary>
        /// Gets or sets the event time.
        /// </summary>
        /// <value>The event time.</value>
        public DateTime EventTime { get; set; }
        /// <summary>
        /// Gets or sets the AFS new URL.
        /// </summary>
        /// <value>The AFS new URL.</value>
        public string AFSNewUrl { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete.
        /// </summary>
        /// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
        public bool IsComplete { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [checked out lock].
        /// </summary>
        /// <value><c>true</c> if [checked out lock]; otherwise, <c>false</c>.</value>
        public bool CheckedOutLock { get; set; }
        /// <summary>
        /// Gets or sets the check out by.
        /// </summary>
        /// <value>The check out by.</value>
        public string CheckOutBy { get; set; }
        /// <summary>
        /// Gets or sets the modified by.
        /// </summary>
        /// <value>The modified by.</value>
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is shared.
        /// </summary>
        /// <value><c>true</c> if this instance is shared; otherwise, <c>false</c>.</value>
        public bool IsShared { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is shared as drive.
        /// </summary>
        /// <value><c>true</c> if this instance is shared as drive; otherwise, <c>false</c>.</value>
        public bool IsSharedAsDrive { get; set; }
        /// <summary>
        /// Gets or sets the versions count.
        /// </summary>
        /// <value>The versions count.</value>
        public int VersionsCount { get; set; }
        /// <summary>
        /// Gets or sets the view support status.
        /// </summary>
        /// <value>The view support status.</value>
        public ViewSupportStatus ViewSupportStatus { get; set; }
        /// <summary>
        /// Gets or sets the foldersecure status
        /// </summary>
        public UploadRequestStatus? FRFolderStatus { get; set; }
        /// <summary>
        /// Gets whether file/folder is being purged
        /// </summary>
        public bool? IsPurging { get { return FRFolderStatus == null ? (bool?)null : FRFolderStatus.Equals(UploadRequestStatus.Purging); } }
        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public List<DocumentTag> Tags { get; set; }
        /// <summary>
        /// Gets or sets the favorite id.
        /// </summary>
        /// <value>The favorite id.</value>
        public int? FavoriteId { get; set; }
        /// <summary>
        /// Gets the comma separated values of the tags.
        /// </summary>
        /// <value>The tags.</value>
        public string TagsString
        {
            get
            {
                var separator = ",";
                // Tag names are joined in CategoryId order, e.g. tags "Draft" (category 2) and
                // "HR" (category 1) give "HR,Draft".
                var tmp = Tags?.OrderBy(t => t.CategoryId)?.Select(t => t.Name);
                // With no tag list the result is an empty string, not null.
                if (tmp == null)
                {
                    tmp = new[] { string.Empty };
                }
                return string.Join(separator, tmp);
            }
        }

        /// <summary>
        /// Gets or sets the TrackChanges Reference Id
        /// </summary>
        public int? TrackChangesReferenceId { get; set; }
        /// <summary>
        /// Gets or sets the Workflow Id
        /// </summary>
        public int? WorkflowReferenceId { get; set; }
        /// <summary>
        /// Gets or sets the workflow permission id
        /// </summary>
        public int? WorkflowPermissionReferenceId { get; set; }

        /// <summary>
        /// Gets or sets whether online collaboration is supported
        /// </summary>
        public bool IsEditOnlineSupported { get; set; }

        public ESFileInfo()
        {

        }

        public ESFileInfo(SyncFileInfo f)
        {
            FileName = f.FileName;
            RelativePath = f.RelativePath;
            ServerPath = f.ServerPath;
            OldFileName = f.OldFileName;
            // OldRelativePath keeps the record's original location, which differs from RelativePath
            // after a rename or move.
            OldRelativePath = f.OldRelativePath;
            // The sync record keeps the old server location in OldUrl, which maps here onto
            // OldServerPath.
            OldServerPath = f.OldUrl;
            LocalSize = f.LocalSize;
            LocalTime = f.LocalTime;
            ServerSize = f.ServerSize;
            ServerTime = f.ServerTime;
            ServerCreationTime = f.ServerCreationTime;
            IsFolder = f.IsFolder;
            // The user who caused the sync event becomes the Owner.
            Owner = f.EventUser;
            // Only Delete and Rename set a flag; any other action leaves both false.
            WasDeleted = f.EventAction == SyncFileInfoAction.Delete;
            WasRenamed = f.EventAction == SyncFileInfoAction.Rename;
            EventId = f.EventId;
            EventTime = f.EventTime;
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

        /// <summary>
        /// Shows the most specific non-empty identifier: relative path, then server path, then file
        /// name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(RelativePath))
                return RelativePath;

            if (!string.IsNullOrEmpty(ServerPath))
                return ServerPath;

            if (!string.IsNullOrEmpty(FileName))
                return FileName;

            return base.ToString();
        }
    }
}
