/*
 * Exposes the main window's bindable state flags for selection, sharing, file requests, sync,
 * check-in/out, search, history navigation and loading. Most capability flags are either set
 * directly or computed on each read from other members, such as the access rights, the storage
 * mode, the current folder and the loading state. The history flags keep a stored value but report
 * false while loading.
 */
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Concurrent;
using System.Windows;
using Telerik.Windows.Data;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel,
                                           IDropTarget,
                                           IIsOnlineProvider,
                                           IMainWindowState,
                                           ISortableViewModel
    {
        [Log]
        public bool? IsAllFilesAndFoldersSelected
        {
            get => isAllFilesAndFoldersSelected;
            // Logs the value held before assignment, not the incoming one.
            set
            {
                Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
                // Null is stored only while selection-change processing is running; any other null
                // becomes true, so a null from the view reads back as fully selected.
                if (value == null && !isSelectedFilesChangedProcessing)
                {
                    isAllFilesAndFoldersSelected = true;
                    return;
                }

                isAllFilesAndFoldersSelected = value;
            }
        }

        public bool IsSupportCheckedOutQuickAccess { get; private set; }
        public bool IsPreviewSupported { get; private set; }
        public bool IsShareSupported => IsShareExternalSupported || IsShareInternalSupported;
        /// <summary>
        /// All five conditions must hold: folder sharing supported by both the feature and the
        /// storage, one folder selected, read access, and not the backup drive.
        /// </summary>
        public bool IsCanShareFolder => IsShareFolderSupported && IsStorageSupportShareFolder && IsSingleFolderSelected && IsHasReadAccess && !IsCurrentBackupDrive;
        public bool IsCanShare => (IsShareInternalSupported || IsShareExternalSupported) && IsAnyFileOrFolderSelected && IsHasReadAccess;
        public bool IsCanEditShare { get; set; }
        public bool IsCanRemoveShare { get; set; }
        public bool IsCanSendAsLink { get; set; }
        /// <summary>
        /// With IsSupportFRonCommonDrive true, the current root's PolicySettings.UploadRequests
        /// decides, and any null along that chain gives false. Otherwise IsUploadRequestSupported
        /// decides. Drive-group roots never allow a request.
        /// </summary>
        public bool IsCanFileRequest => IsHasWriteAccess && IsStorageMode && CurrentFolder?.Root?.Type != RootItemType.DrivesGroup && (IsSupportFRonCommonDrive == true ? CurrentFolder?.Root?.StorageInfo?.PolicySettings?.UploadRequests == true : IsUploadRequestSupported);
        public bool IsCanEditFileRequest { get; set; }
        /// <summary>
        /// Computed on each read, so it follows IsCanShare and IsCanShareFolder without being set.
        /// </summary>
        public bool IsCanShareEditManage => IsStorageMode && (IsCanShare || IsCanEditShare || IsCanShareFolder);
        public bool IsCanDownloadSharedFiles { get; set; }
        public bool IsCanAddRemoveSync => IsDesktopSyncEnabled && IsStorageMode && (IsCanAddToSync || IsCanRemoveFromSync || IsCanSyncNow);
        public bool IsCanAddToSync { get; set; }
        public bool IsCanRemoveFromSync { get; set; }
        public bool IsCanSyncNow { get; set; }
        public bool IsCanShowVersions { get; set; }
        public bool IsCanCheckOut { get; set; }
        public bool IsCanCheckIn { get; set; }
        /// <summary>
        /// Universal search allows searching outside a folder or storage mode, but any loading
        /// still blocks it.
        /// </summary>
        public bool IsCanSearch => ((IsInsideFolder && IsStorageMode) || IsSupportUniversalSearch) && !IsLoading;
        public bool IsCanHistoryBack
        {
            // The stored flag survives while loading; it reads true again once IsNotLoading
            // returns true.
            get => isCanHistoryBack && IsNotLoading;
            set => isCanHistoryBack = value;
        }
        public bool IsCanHistoryForward
        {
            get => isCanHistoryForward && IsNotLoading;
            set => isCanHistoryForward = value;
        }
        public bool IsCanHistoryList
        {
            get => isCanHistoryList && IsNotLoading;
            set => isCanHistoryList = value;
        }
        /// <summary>
        /// False at a root or when no folder is open, because the null-conditional gives null.
        /// </summary>
        public bool IsCanUpLevel => CurrentFolder?.Parent != null;
        public bool IsCanAddFavouriteItems { get; set; }
        public bool IsCanDeleteFavouriteItems { get; set; }
        public bool IsCanWatches { get; private set; }
        public bool IsMonitorActivitySupported { get; set; }

        public int NotificationsCount { get; set; }

        public bool IsLoadingFolders { get; set; }

        public bool IsLoadingFiles { get; set; }
    }
}
