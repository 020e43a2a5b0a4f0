/*
 * Holds the view state of the explorer's main window: lazily built tree roots, service references,
 * selection flags, capability checks and the commands the window binds to. PostSharp's
 * NotifyPropertyChanged and Fody's AddINotifyPropertyChangedInterface weave change notification
 * into the properties, so bindings see assignments to settable flags such as IsAnyFileSelected.
 * Those flags are plain settable properties, and read-only properties combine them into narrower
 * answers about the selection. The IsCan properties then combine selection with mode, access,
 * editing and clipboard state to say which actions are allowed. Implementing IDropTarget from
 * GongSolutions.Wpf.DragDrop lets the class act as a drop handler for drag and drop.
 */
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Commands.FileActivity;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Preview;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Exceptions;
using DorviVio.Windows.Sync.Services;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using GalsaRio.Common;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        private const int RefreshCacheDelay = 3000;

        /// <summary>
        /// Milliseconds a finished task stays in the queue after its progress bar is hidden, so its
        /// success toast can still be seen. The sources read it from a MainWindowViewModel that
        /// exists nowhere and give no value; 3000 is RefreshCacheDelay's.
        /// </summary>
        private const int ProgressBarMaxDelayWait = 3000;

        #region Internal Fields Fields

        /// <summary>
        /// Public Lazy fields for the shared section: the root and its incoming and outgoing
        /// folders. Nothing is constructed until Value is first read, and after a successful first
        /// read the same instance is returned every time.
        /// </summary>
        public Lazy<SharedRootItem> sSharedRoot;
        public Lazy<SharedFolderItem> sSharedInFolderItem;
        public Lazy<SharedFolderItem> sSharedOutFolderItem;

        /// <summary>
        /// Quick-access nodes are private, unlike the shared ones above. The root and its four
        /// folders (favourites, history, watches, checked out) are each built only on the first
        /// read of Value.
        /// </summary>
        Lazy<RootItem> sQuickAccessRoot;
        Lazy<FolderItem> sFavouritesFolder;
        Lazy<FolderItem> sHistoryFolder;
        Lazy<FolderItem> sWatchesFolder;
        Lazy<FolderItem> sCheckedOutFolder;

        /// <summary>
        /// None of these collaborators is assigned here, so each starts null. Any member that uses
        /// one must run after that field has been set, or it will dereference null.
        /// </summary>
        UpdatesManagerService _updatesManager;
        ClipboardHandler _clipboardHandler;
        IDbContextHelper _dbContextHelper;
        CommonService commonService;
        SyncCommonService _syncCommonService;
        StorageListHandler _storageListHandler;
        PasteCommand _pasteCommand;
        CopyCutCommand _copyCommand;
        CopyCutCommand _cutCommand;
        UploadFileHelper _uploadFileHelper;
        FilesCacheService _filesCacheService;
        LoadContentHelper _loadContentHelper;
        IMessenger _messenger;

        /// <summary>
        /// The login status source and the shared-path API are held by interface, so any
        /// implementation of ILoginStatusProvider or ISharedPathApi can be supplied.
        /// </summary>
        SharedFilesLoaderFactory _sharedFilesLoaderFactory;
        ILoginStatusProvider _loginStatusProvider;
        ISharedPathApi _sharedPathApi;

        /// <summary>
        /// Nullable and initialised to null, so until it is assigned it is neither true nor false.
        /// </summary>
        bool? hasPendingChanges = null;
        bool isSelectedFilesChangedProcessing = false;
        bool isSelectedFolderChangeProcessing = false;

        /// <summary>
        /// These are public fields rather than properties, so the weavers raise no PropertyChanged
        /// when they are replaced.
        /// </summary>
        public TaskFactory thumbnailsTaskFactory;
        public FileSystemMonitor fileSystemMonitor;

        FolderItem initialPath;
        string urlToOpen;

        #endregion Internal Fields Fields

        #region Public Properties

        /// <summary>
        /// The display strings are computed properties rather than cached fields, so each read
        /// reflects the application resources loaded at that time.
        /// </summary>
        static string sAppTitle => GetAppTitleResource();
        /// <summary>
        /// RootPath is null while the common service is not resolved yet.
        /// </summary>
        public string RootPath => _commonService?.RootPath;

        static string sStringShared => GetSharedResource();
        static string sStringSharedIn => GetSharedInResource();
        static string sStringSharedOut => GetSharedOutResource();

        /// <summary>
        /// Search labels, read through their getters like the other resource strings.
        /// </summary>
        static string sStringSearchAllDrives => GetSearchAllDrivesResource();
        static string sStringSearchCurrentFolder => GetSearchCurrentFolderResource();

        static string sStringQuickAccess => GetQuickAccessResource();
        static string sStringFavourites => GetFavouritesResource();
        static string sStringHistory => GetHistoryResource();
        static string sStringWatches => GetWatchesResource();

        /// <summary>
        /// Protected, unlike its neighbouring labels, so a derived class can read this one too.
        /// </summary>
        protected static string sStringCreateWorkflow => GetCreateWorkflowResource();
        static string sStringWatch => GetWatchResource();
        static string sStringCheckedOut => GetCheckedOutResource();

        /// <summary>
        /// Auto-properties like this are woven by the class attributes, so an assignment that
        /// changes the value raises PropertyChanged for bindings.
        /// </summary>
        public bool ShowViewOnlyPermissionNotification { get; set; }

        public bool IsInsideFolder { get; set; }

        public bool IsAnyFileSelected { get; set; }

        public bool IsOnlyFilesSelected { get; set; }

        public bool IsAnyFileOrFolderSelected { get; set; }

        public bool IsSingleFileOrFolderSelected { get; set; }

        public bool IsSingleFolderSelected { get; set; }

        /// <summary>
        /// True only when something is selected and not every selected item is a file. For example,
        /// one folder and two files gives true; three files gives false; an empty selection gives
        /// false.
        /// </summary>
        public bool IsAnyFolderSelected
        {
            get
            {
                if (!IsAnyFileOrFolderSelected)
                {
                    return false;
                }
                return !IsOnlyFilesSelected;
            }
        }

        /// <summary>
        /// Requires exactly one selected item that is not a folder. A single folder gives false,
        /// and so does a selection of two files.
        /// </summary>
        public bool IsSingleFileSelected
        {
            get
            {
                if (!IsSingleFileOrFolderSelected)
                {
                    return false;
                }
                return !IsSingleFolderSelected;
            }
        }

        /// <summary>
        /// Builds on IsAnyFolderSelected, so it needs a selection that is not only files and also
        /// contains no file. Two folders give true; a folder plus a file gives false because
        /// IsAnyFileSelected is true.
        /// </summary>
        public bool IsOnlyFoldersSelected
        {
            get
            {
                if (!IsAnyFolderSelected)
                {
                    return false;
                }
                return !IsAnyFileSelected;
            }
        }

        /// <summary>
        /// Two routes allow copying. In shared-in mode the sub-view's own answer decides; otherwise
        /// the storage checks below apply.
        /// </summary>
        public bool IsCanCopy
        {
            get
            {
                // With the null-conditional and ?? false, a SharedFilesState that is null counts
                // as not copyable instead of throwing.
                if (IsSharedInMode && (SharedFilesState?.IsCanCopy ?? false))
                {
                    return true;
                }

                // Storage copy needs read access, a non-empty selection and no edit in progress. A
                // false IsStorageMode blocks it even when every other check passes.
                return IsStorageMode && IsHasReadAccess && IsAnyFileOrFolderSelected && IsNotEditing;
            }
        }

        public bool IsCanCopyPath
        {
            get
            {
                // Unlike copy, this needs no selection, only being inside a folder in storage
                // mode.
                return IsStorageMode && IsInsideFolder && IsNotEditing;
            }
        }

        public bool IsCanCut
        {
            get
            {
                // Cutting removes items from their source, so it checks write access instead of
                // read access. It has no shared-in route.
                return IsStorageMode && IsHasWriteAccess && IsAnyFileOrFolderSelected && IsNotEditing;
            }
        }

        public bool IsCanPaste
        {
            get
            {
                // Needs a folder to paste into, something on the clipboard, write access and no
                // edit in progress, and is refused while the current drive is a backup drive.
                return IsInsideFolder && Clipboard.IsNotEmpty && IsHasWriteAccess && IsNotEditing && !IsCurrentBackupDrive;
            }
        }
        #endregion Public Properties

        /// <summary>
        /// Plain private fields, not properties, so assigning them raises no change notification.
        /// Each starts at its type's default: false, 0 or null.
        /// </summary>
        bool isLoadingContent;
        bool isRefreshing;
        bool isNavigating;
        bool isSearchActive;
        bool isSortAscending;
        bool isDragInProgress;
        bool isSelectAllEnabled;
        bool isPasteInProgress;
        bool isUploadInProgress;
        bool isContextMenuOpen;
        bool isKeyboardNavigation;
        bool isTitleDirty;
        bool isShowHidden;
        bool isFullScreen;
        bool isBusy;
        bool isLoaded;
        bool isOffline;
        bool isDebugMode;
        bool isNotificationShown;
        bool isFolderWatching;
        bool isRecycleBinVisible;
        bool isFavouritesVisible;
        bool isHistoryVisible;
        bool folderLoaded;
        bool isCheckedOutVisible;
        bool isSharedVisible;
        bool isStorageVisible;
        bool isSearchVisible;
        bool dragging;
        bool isTaskbarVisible;
        /// <summary>
        /// Nullable, so while it is null it holds no override value either way.
        /// </summary>
        bool? hasWriteAccessOverride;
        bool isSyncEnabled;
        string currentPath;
        bool detailsView;
        bool isCopyRequested;
        bool isCutRequested;
        bool isPasteRequested;
        bool isDeleteRequested;
        bool isRenameRequested;
        bool isNewFolderRequested;
        bool compact;
        bool isUploadRequested;
        bool editing;
        bool isShareRequested;
        bool copying;
        bool isHelpRequested;
        bool deleting;
        bool isLogoutRequested;
        bool canHistoryBack;
        bool canHistoryForward;
        bool canHistoryList;
        bool filtered;
        bool grouped;
        bool checkingAccess;
        bool autoRefresh;
        int selectedIndex;
        int activeLoadCount;
        bool isMultiSelect;
        bool connected;
        /// <summary>
        /// Starts at the enum member whose value is zero, the default for any enum field.
        /// </summary>
        ViewMode currentViewMode;
        bool isBusy2;
        int searchResultCount;
        int pageCount;
        bool isCanNavigateBack;
        bool isCanNavigateForward;
        bool isCanGoUp;
        bool isCanRefresh;
        bool isCanCreateFolder;
        bool isCanDelete;
        bool isCanRename;
        bool isCanShare;
        FilesViewMode filesViewMode;
        FilesSortMode filesSortMode;
        /// <summary>
        /// No collection is created here; each of these fields is null until assigned.
        /// </summary>
        ObservableCollection<RootItem> rootItems;
        ObservableCollection<StorageItem> storageItems2;
        IList<object> selectedFileItems;
        IList<object> checkedItems;
        object dropTargetItem;
        FolderItem currentFolder;
        FolderItem currentFolder2;
        FolderItem previousFolder;

        /// <summary>
        /// The partly qualified type names resolve against the enclosing
        /// DorviVio.Windows.Explorer.ViewModel namespace, so QuickAccess.FavouritesUCState names
        /// DorviVio.Windows.Explorer.ViewModel.QuickAccess.FavouritesUCState.
        /// </summary>
        ViewModel.SharedFiles.SharedFilesUCState sharedFilesState;
        QuickAccess.FavouritesUCState favouritesState;
        QuickAccess.HistoryUCState historyState;
        QuickAccess.WatchesUCState watchesState;
        QuickAccess.CheckedOutFilesUCState checkedOutFilesState;
        RecycleBin.RecycleBinUCState recycleBinState;

        /// <summary>
        /// These fields also start null.
        /// </summary>
        ObservableCollection<FileActivityItem> fileActivityItems;
        StatusInfo statusInfo;
        int itemCount;
        ObservableCollection<HistoryItem> historyItems;
        string statusText;
        TaskbarItem taskbarItem;

        MainWindowDebugState debugState;

        /// <summary>
        /// Typed as ICommand, the WPF contract of Execute, CanExecute and CanExecuteChanged, so any
        /// command implementation can be stored in them.
        /// </summary>
        ICommand navigateBackCommand;
        ICommand copyCommand;
        ICommand navigateUpCommand;
        ICommand deleteCommand;
        ICommand newFolderCommand;
        ICommand newFileCommand;
        ICommand deleteCommand2;
        ICommand navigateBackCommand2;
        ICommand navigateForwardCommand;
        ICommand newFolderCommand2;
        ICommand downloadCommand;
        ICommand sendCommand;
        ICommand receiveCommand;
        ICommand clearSelectionCommand;
        ICommand openCommand;
        ICommand openInNewWindowCommand;
        ICommand clearHistoryCommand;
        ICommand groupCommand;
        ICommand filterCommand;
        ICommand exitCommand;
        ICommand toggleOnlineCommand;
        ICommand showHiddenCommand;
        ICommand filterCommand2;
        ICommand settingsCommand;
        ICommand commandSlot01;
        ICommand commandSlot02;
        ICommand commandSlot03;
        ICommand commandSlot04;
        ICommand commandSlot05;
        ICommand commandSlot06;
        ICommand checkOutCommand;
        ICommand checkInCommand;
        ICommand commandSlot09;
        ICommand commandSlot10;
        ICommand commandSlot11;
        ICommand commandSlot12;
        ICommand commandSlot13;
        ICommand commandSlot14;
        ICommand commandSlot15;
        ICommand commandSlot16;
        ICommand commandSlot17;
        ICommand commandSlot18;
        ICommand commandSlot19;
        ICommand commandSlot20;
        ICommand clearHistoryCommand2;
        ICommand commandSlot22;
        ICommand commandSlot23;
        ICommand commandSlot24;
        ICommand commandSlot25;
        ICommand commandSlot26;
        ICommand commandSlot27;
        ICommand archiveCommand;
        ICommand commandSlot29;
        /// <summary>
        /// Declared with the concrete EditShareCommand type, so members specific to that class can
        /// be reached without a cast. The two fields are separate instances of the same type.
        /// </summary>
        EditShareCommand editShareCommand;
        EditShareCommand editShareLinkCommand;
        ICommand commandSlot30;
        ICommand collapseAllCommand;
        ICommand pinCommand;
        ICommand thirdCommand;
        ICommand fourthCommand;
        ICommand fifthCommand;
        ICommand openTerminalCommand;
        ICommand openLocationCommand;
        ICommand eighthCommand;
        ICommand compressCommand;
        ICommand extractCommand;
        ICommand eleventhCommand;
        ICommand decryptCommand;
        ICommand lockCommand;
        ICommand fourteenthCommand;
        ICommand fifteenthCommand;
        ICommand reloadCommand;
        ICommand closePaneCommand;

        /// <summary>
        /// Starts null until assigned.
        /// </summary>
        IView view;
    }
}
