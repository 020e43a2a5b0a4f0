/*
 * Exposes the main window's state as bindable properties. The current ViewMode drives a family of
 * read-only mode flags, and a loading pair combines the folder and file loading flags. Search mode
 * selection is kept in step with the SearchModes items through a selected index. Several
 * properties read from the shared configuration singleton on each get rather than storing a value.
 * Setting SearchMode or SearchSelectedIndex clears IsCurrent on every item before marking one, so
 * after a valid set only one item is current.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common.Config;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    // PROPERTIES
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        #region PROPERTIES


        public bool IsLoadingSharedFolders { get; set; }

        /// <summary>
        /// True while either folders or files are loading; IsLoadingSharedFolders plays no part
        /// here.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if (IsLoadingFolders) return true;
                return IsLoadingFiles;
            }
        }

        /// <summary>
        /// Always the negation of IsLoading, spelled out as its own property so views can bind to
        /// it directly.
        /// </summary>
        public bool IsNotLoading
        {
            get
            {
                if (IsLoadingFolders) return false;
                return !IsLoadingFiles;
            }
        }

        public ViewMode ViewMode { get; set; }

        /// <summary>
        /// Storage and RecycleBin both count as storage mode, so IsRecycleBinMode being true
        /// implies IsStorageMode is true.
        /// </summary>
        public bool IsStorageMode
        {
            get
            {
                return ViewMode == ViewMode.Storage || ViewMode == ViewMode.RecycleBin;
            }
        }

        /// <summary>
        /// False outside storage mode whatever FilesViewMode.Type holds; FilesViewMode is only read
        /// once storage mode is confirmed.
        /// </summary>
        public bool IsStorageListMode
        {
            get
            {
                if (IsStorageMode)
                {
                    return FilesViewMode.Type == FilesViewModeType.List;
                }
                return false;
            }
        }

        public bool IsStorageIconsMode
        {
            get
            {
                if (IsStorageMode)
                {
                    return FilesViewMode.Type == FilesViewModeType.Icons;
                }
                return false;
            }
        }

        /// <summary>
        /// Five view modes count as shared, including ManagedFolders, so IsManagedFoldersMode and
        /// IsSharedMode can both be true at once.
        /// </summary>
        public bool IsSharedMode
        {
            get
            {
                return ViewMode == ViewMode.Shared || ViewMode == ViewMode.SharedIn || ViewMode == ViewMode.SharedOut || ViewMode == ViewMode.FileRequest || ViewMode == ViewMode.ManagedFolders;
            }
        }

        public bool IsQuickAccessMode
        {
            get
            {
                return ViewMode == ViewMode.QuickAccess;
            }
        }

        public bool IsSharedInMode
        {
            get
            {
                return ViewMode == ViewMode.SharedIn;
            }
        }

        public bool IsSharedOutMode
        {
            get
            {
                return ViewMode == ViewMode.SharedOut;
            }
        }

        public bool IsFileRequestsMode
        {
            get
            {
                return ViewMode == ViewMode.FileRequest;
            }
        }

        public bool IsFavouritesMode
        {
            get
            {
                return ViewMode == ViewMode.Favourite;
            }
        }

        public bool IsHistoryMode
        {
            get
            {
                return ViewMode == ViewMode.History;
            }
        }

        public bool IsWatchesMode
        {
            get
            {
                return ViewMode == ViewMode.Watches;
            }
        }

        public bool IsManagedFoldersMode
        {
            get
            {
                return ViewMode == ViewMode.ManagedFolders;
            }
        }

        public bool IsShareApprovalPendingMode
        {
            get
            {
                return ViewMode == ViewMode.ShareApprovalPending;
            }
        }

        public bool IsCheckedOutMode
        {
            get
            {
                return ViewMode == ViewMode.CheckedOut;
            }
        }

        public bool IsRefreshFolderContent { get; set; }

        public int CurrentPosition { get; set; }

        /// <summary>
        /// Returns the first item whose Id matches, or null when none does.
        /// </summary>
        public SearchModeItem GetSearchModeItem(SearchMode searchMode)
        {
            return SearchModes.FirstOrDefault(sm => sm.Id == searchMode);
        }

        /// <summary>
        /// The getter indexes SearchModes by SearchSelectedIndex, so it throws when the index is
        /// out of range, for example while SearchModes is empty.
        /// </summary>
        public SearchMode SearchMode
        {
            get
            {
                return SearchModes[SearchSelectedIndex].Id;
            }

            set
            {
                foreach (var searchModeItem in SearchModes)
                {
                    searchModeItem.IsCurrent = false;
                }

                // When no item has this Id the lookup yields null and the next line throws, after
                // every item has already been cleared.
                var searchModeItemCurrent = GetSearchModeItem(value);
                searchModeItemCurrent.IsCurrent = true;

                // Going through SearchSelectedIndex clears and re-marks the items a second time,
                // keeping the stored index and the marked item in step.
                SearchSelectedIndex = SearchModes.IndexOf(searchModeItemCurrent);
            }
        }

        public SearchModeItem SearchSelectedValue { get; set; }
        public int SearchSelectedIndex
        {
            get
            {
                return _searchSelectedIndex;
            }

            set
            {
                // Negative values such as -1 are ignored, leaving the previous index and IsCurrent
                // flags untouched. An index past the end is stored, all flags are cleared, and
                // then the indexing below throws.
                if (value > -1)
                {
                    _searchSelectedIndex = value;
                
                    foreach (var searchModeItem in SearchModes)
                    {
                        searchModeItem.IsCurrent = false;
                    }

                    SearchModes[_searchSelectedIndex].IsCurrent = true;
                }
            }
        }

        public bool IsSupportUniversalSearch { get; set; }
        public bool IsStorageSearchMode { get; set; }
        public bool IsAllDrivesSearch { get; set; }

        /// <summary>
        /// Derived from the selected SearchMode, unlike the settable IsAllDrivesSearch above.
        /// </summary>
        public bool IsAllDrivesSearchMode
        {
            get
            {
                return SearchMode == SearchMode.SearchAllDrives;
            }
        }

        public bool IsRecycleBinMode
        {
            get
            {
                return ViewMode == ViewMode.RecycleBin;
            }
        }

        public bool IsOnline { get; private set; }
        public bool IsDebugMode { get; private set; }
        public bool IsDebugShowCopyPath { get; private set; }
        public bool IsSearchMode { get; set; }
        public bool IsMediaPlayerEnabled { get; private set; }
        public List<string> MediaPlayerExtensions { get; private set; }

        public List<NewDocumentItem> NewDocuments { get; private set; }

        /// <summary>
        /// Read from user settings on every get. The attributes keep it out of automatic change
        /// notification, so a bound view only sees a new value when it re-reads the property.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsShowUploadFileNotificationBanner
        {
            get
            {
                return SettingsBase<Configuration>.Instance.UserSettings.IsShowUploadFileNotificationBanner;
            }
        }

        public static string UploadNotificationBannerText
        {
            get
            {
                // When no upload notification is configured, the null-conditional passes null to
                // the parser.
                return UploadNotificationDialogState.ParseUploadNotificationMessage(SettingsBase<Configuration>.Instance.UserSettings.UploadFileNotification?.Message);
            }
        }

        public static string[] UploadNotificationBannerLink
        {
            get
            {
                return UploadNotificationDialogState.ParseUploadNotificationFooter(SettingsBase<Configuration>.Instance.UserSettings.UploadFileNotification?.FooterText);
            }
        }

        /// <summary>
        /// Shares the warning image held by CommonDialogState rather than loading its own.
        /// </summary>
        public static ImageSource WARNING_IMG { get => CommonDialog.CommonDialogState.WARNING_IMG; }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsDriveCategoriesSupported =>
            SettingsBase<Configuration>.Instance.DriveCategories?.Count() > 0;

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public List<DriveCategory> DriveCategories => SettingsBase<Configuration>.Instance.DriveCategories;

        public FilesViewMode FilesViewMode { get; private set; }

        public FilesSortMode FilesSortMode { get; set; }

        public SortModeBase SortMode { get; }

        public ObservableCollection<RootItem> FoldersTree { get; set; }

        public ObservableCollection<StorageItem> FilesList { get; set; }

        #endregion
    }
}
