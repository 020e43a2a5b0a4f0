/*
 * Holds the access and capability flags of the main window state and combines them into computed
 * gates for creating, renaming, deleting and showing share actions. The plain flags are set
 * elsewhere. The computed properties are re-evaluated from them on every read, so they always
 * follow the current flag values without storing a result.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Preview.Common.Interfaces;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState
    {
        public bool IsCanCreateFolder { get => !IsSearchMode && IsInsideFolder && IsStorageMode && IsHasWriteAccess && IsNotEditing && !IsCurrentBackupDrive; }
        /// <summary>
        /// Uses the same conditions as folder creation, plus at least one available new-document
        /// type.
        /// </summary>
        public bool IsCanCreateDocument { get => !IsSearchMode && IsInsideFolder && IsStorageMode && IsHasWriteAccess && IsNotEditing && IsSupportNewDocument && !IsCurrentBackupDrive; }
        /// <summary>
        /// Rename ignores search mode, storage mode and backup drive, and only requires exactly one
        /// selected item.
        /// </summary>
        public bool IsCanRename { get => IsSingleFileOrFolderSelected && IsHasWriteAccess && IsNotEditing; }
        /// <summary>
        /// Deletion needs both write and delete access; delete access alone is not enough.
        /// </summary>
        public bool IsCanDelete { get => IsAnyFileOrFolderSelected && IsHasWriteAccess && IsHasDeleteAccess && IsNotEditing; }
        public bool IsCanTag { get; set; }
        public bool IsTagSupported { get; set; }
        public bool IsCanView { get; set; }
        public bool IsNothingSelected { get; set; }
        public bool IsEditing { get; private set; }
        /// <summary>
        /// Any edit in progress turns this false and so blocks the create, rename and delete gates.
        /// </summary>
        public bool IsNotEditing { get => !IsEditing; }
        public bool IsCurrentBackupDrive { get; set; }
        public bool IsCanDownload { get; set; }

        public bool IsShareFolderSupported { get; set; }

        public bool IsShareInternalSupported { get; set; }

        public bool IsShareExternalSupported { get; set; }

        public bool IsUploadRequestSupported { get; set; }
        public bool IsVersionsSupported { get; set; }
        public bool IsCheckOutSupported { get; set; }
        public bool IsHasReadAccess { get; set; }
        public bool IsHasWriteAccess { get; set; }
        public bool IsHasDeleteAccess { get; set; }
        public bool IsShareOrFileRequestSupported => IsShareExternalSupported || IsShareInternalSupported || IsShareFolderSupported || IsUploadRequestSupported;
        /// <summary>
        /// Share actions show only when some share capability exists and the view is in one of the
        /// four listed modes.
        /// </summary>
        public bool IsShareActionsVisible => IsShareOrFileRequestSupported && (IsStorageMode || IsManagedFoldersMode || IsSharedOutMode || IsFileRequestsMode);
        public bool IsStorageSupportShareFolder { get; set; }
        public bool IsDesktopSyncEnabled { get; set; }

        /// <summary>
        /// Indicate whether the current selected drive/folder
        /// is allow to be download
        /// </summary>
        public bool IsAllowDownload { get; private set; }

        public bool IsAllowWebEditSupported { get; private set; }
        public bool IsAllowWebEdit { get; private set; }

        /// <summary>
        /// When NewDocuments is null the count is null, and null &gt; 0 is false, so a missing list
        /// counts as unsupported.
        /// </summary>
        public bool IsSupportNewDocument => NewDocuments?.Count > 0;
        public bool IsSupportTrackChanges { get; private set; }
        public bool IsSupportShareApproveWorkflow { get; private set; }
        /// <summary>
        /// Because it is nullable, it stays null until it is set, which is distinct from false.
        /// </summary>
        public bool? IsSupportFRonCommonDrive { get; private set; }
        public bool IsOwnerAccess { get; set; }
        public string StringWorkflowAction {get;set;}
        public string StringWatchAction {get;set;}
        public bool IsSupportFavourites { get; private set; }
        public bool IsSupportBackups { get; private set; }
    }
}
