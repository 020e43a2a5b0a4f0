/*
 * Holds the view state for a shared-files panel: the current mode, view and sort modes, the loaded
 * items, the selection, busy and visibility flags, and the panel's commands. Setting Mode rebuilds
 * the path and swaps in the loader for that mode. When the panel is standalone, a real change to
 * Mode or IsActive triggers LoadFiles. Most public booleans are computed from Mode, the path and
 * IsShowUserColumn to drive column and layout visibility. Change notifications come from the
 * PostSharp and Fody property-changed attributes, not from hand-written events.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles {
    [NotifyPropertyChanged, Log]
    [AddINotifyPropertyChangedInterface]
    public partial class SharedFilesUCState {
        private const string EXPANDED_EVENT_NAME = "Expanded";
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        private SharedFilesLoaderFactory _sharedFilesLoaderFactory;
        private IApiVersionProvider _apiVersionProvider;
        private SharedFilesMode currentMode;
        private bool activeFlag;
        private bool? LoadCompletedFlag;
        protected bool isSelectedFilesChangedProcessing = false;
        private FilesViewMode viewMode;
        /// <summary>
        /// The sort mode starts as a new instance and the file list as an empty collection, so
        /// bindings read non-null values before any load has run.
        /// </summary>
        private SharedFilesSortMode sortMode = new SharedFilesSortMode();
        private IconInfo iconInfo;
        private ObservableCollection<SharedFileItem> fileItems = new ObservableCollection<SharedFileItem>();
        private IList<object> selectedFileItems;
        private IList<object> excludedItems = new List<object>();
        private object selectedItem;
        private bool isSharedFilesLoaded;
        private bool busyFlag;
        private bool isSelectionChanging;
        private bool emptyFlag;
        private bool isViewChanging;
        private bool expandedFlag;
        private bool isNavigating;
        private bool isDragging;
        private bool isContextMenuOpen;
        private bool enabledFlag;

        private SharedFilesPath CurrentPath;
        private SharedFilesLoaderTask loaderTask;
        private SharedFileItem currentItem;
        private ICommand refreshCommand;
        private ICommand backCommand;
        private ICommand deleteCommand;
        private ICommand shareCommand;
        private ICommand copyLinkCommand;
        private ICommand downloadCommand;
        private ICommand copyCommand;
        private ICommand pasteCommand;
        private ICommand firstCommand;
        private ICommand secondCommand;
        private ICommand acceptCommand;
        private ICommand fourthCommand;
        private ICommand fifthCommand;
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private ICommand clearSelectionCommand;
        private ICommand ninthCommand;
        private ICommand expandCommand;
        private ICommand collapseCommand;
        private ICommand sortCommand;
        private ICommand thirteenthCommand;
        private MainWindowState mainWindowState;

        /// <summary>
        /// IsLoading, IsStandalone, IsShowUserColumn and IsCanView keep no state of their own. Each
        /// reads and writes another property (IsLoading4, IsBusy, IsRefreshing, IsEmpty), so a
        /// write to one is seen through the other.
        /// </summary>
        public bool IsLoading { get => IsLoading4; set => IsLoading4 = value; }
        public bool IsNotLoading { get => !IsLoading; }
        public bool IsActive {
            get => activeFlag;
            set {
                // The old value is kept so that LoadFiles runs only on a real change. Setting true
                // twice loads once, and nothing loads while IsStandalone is false.
                var oldValue = IsActive;
                activeFlag = value;

                if (IsStandalone && oldValue != IsActive) {
                    LoadFiles();
                }
            }
        }
        public bool IsStandalone { get => IsBusy; set => IsBusy = value; }
        public bool IsShowUserColumn { get => IsRefreshing; set => IsRefreshing = value; }
        public SharedFilesMode Mode {
            get => currentMode;
            set {
                var oldValue = currentMode;
                this.currentMode = value;

                // Every assignment, even of the same mode, resets the path to a fresh
                // SharedFilesPath, fetches the loader for the new mode and clears ParentItem.
                // _sharedFilesLoaderFactory must therefore be set before Mode is first assigned,
                // since it is dereferenced here.
                path = new SharedFilesPath();
                Loader = _sharedFilesLoaderFactory.GetSharedFilesLoader(this.currentMode);
                this.ParentItem = null; // Reset the ParentItem

                // The reload is limited to standalone use and to an actual change of mode;
                // otherwise no load starts from this setter.
                if (IsStandalone && oldValue != Mode) {
                    LoadFiles();
                }
            }
        }
        /// <summary>
        /// These three column flags need both the matching Mode and IsShowUserColumn; with
        /// IsShowUserColumn false, all three are false whatever the mode.
        /// </summary>
        public bool IsSharedInColumnsVisible => Mode == SharedFilesMode.SharedIn && IsShowUserColumn;
        public bool IsSharedOutColumnsVisible => Mode == SharedFilesMode.SharedOut && IsShowUserColumn;
        public bool IsUploadRequestsColumnsVisible => Mode == SharedFilesMode.UploadRequests && IsShowUserColumn;
        public bool IsUploadRequestsMode => Mode == SharedFilesMode.UploadRequests;
        public bool IsSharedOutMode => Mode == SharedFilesMode.SharedOut;
        public bool IsSharedInMode => Mode == SharedFilesMode.SharedIn;
        public bool IsSharedOutOrManagedFoldersMode => Mode == SharedFilesMode.SharedOut || Mode == SharedFilesMode.ManagedFolders || Mode == SharedFilesMode.ShareApprovalPending;
        /// <summary>
        /// A non-empty ShareId marks a path inside a share; a null Path counts as outside.
        /// </summary>
        public bool IsInsideShare => !String.IsNullOrEmpty(Path?.ShareId);
        /// <summary>
        /// The Modified and Expiry columns are exclusive. In UploadRequests mode inside a share,
        /// Modified shows; in every other case, such as SharedOut at any depth, Expiry shows.
        /// </summary>
        public bool IsModifiedColumnVisible => IsInsideShare && Mode == SharedFilesMode.UploadRequests;
        public bool IsExpiryColumnVisible => !IsModifiedColumnVisible;
        /// <summary>
        /// Both setters are private and go through SetFilesViewMode and SetFilesSortMode instead of
        /// assigning the fields directly.
        /// </summary>
        public FilesViewMode FilesViewMode { get => viewMode; private set => SetFilesViewMode(value); }
        public SharedFilesSortMode FilesSortMode { get => sortMode; private set => SetFilesSortMode(value); }
        public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
        public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;
        public bool IsManagedFoldersColumnsVisible => Mode == SharedFilesMode.ManagedFolders;
        /// <summary>
        /// Falls back to false when no parent view model is attached.
        /// </summary>
        public bool IsOnline => parentViewModel?.IsOnline ?? false;
        public bool IsPreviewSupported => parentViewModel.IsPreviewSupported;
        public bool IsCanView { get => IsEmpty; set => IsEmpty = value; }
        public IconInfo ParentIcon { get => iconInfo; set => SetParentIcon(value); }
        public ObservableCollection<SharedFileItem> SharedFiles { get => GetSharedFiles(); set => SetSharedFiles(value); }
        /// <summary>
        /// The list-view and icon-view bindings receive the same collection, so switching
        /// FilesViewMode needs no copy of the items.
        /// </summary>
        public ObservableCollection<SharedFileItem> SharedFilesLV => SharedFiles;
        public ObservableCollection<SharedFileItem> SharedFilesIV => SharedFiles;
        public IList<object> SelectedFiles { get => GetSelectedFiles(); set => SetSelectedFiles(value); }
        public IList<object> ItemsToSelect { get => excludedItems; set => SetSelectedItems(value); }
        public object SelectedFile { get => selectedItem; set => SetSelectedObject(value); }
        private static IconInfo sSharedFilesParentItemIcon { get; }
    }
}
