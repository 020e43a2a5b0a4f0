/*
 * Builds the main window's view model in a set order. It resolves services, commands and child
 * view models from the Autofac lifetime scope, and many of them receive this instance or the view
 * as typed constructor parameters. Tree root nodes for shared and quick-access content are created
 * lazily. They all share one thumbnail TaskFactory whose scheduler has a bounded number of
 * concurrent tasks. Default display state is set before the commands and child states are created.
 * Search modes, the initial path and the upload banner check come last. The link constructor first
 * runs the full constructor with a null initial path and only then stores the link.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Autofac;
using GongSolutions.Wpf.DragDrop;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Commands.FileActivity;
using DorviVio.Windows.Explorer.Commands.FileWatch;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Commands.Settings;
using DorviVio.Windows.Explorer.Commands.Workflows;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Tasks;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.Explorer.WindowControllers;
using DorviVio.Windows.Explorer.ViewModel.FileVersions;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common.Tasks.Schedulers;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.Common.Services;
using System.Windows.Controls;
using System.Windows.Input;
using GalsaRio.Common;
using GalsaRio.Log;
using GalsaRio.PostSharp.Logging;
using CommunityToolkit.Mvvm.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
	/// <summary>
	/// Основная вью модель
	/// </summary>
	public partial class MainWindowState : IWaitableFilesViewModel, IMainWindowState, IIsOnlineProvider, IDropTarget, ISortableViewModel
	{
		#region Properties

		/// <summary>
		/// Stays null until it is resolved near the end of the default-state block, after View and
		/// the defaults have been set.
		/// </summary>
		private MainWindowDebugState DebugState;
		/// <summary>
		/// Each window state gets its own auto-refresh instance; it is not taken from the
		/// container.
		/// </summary>
		private FolderAutoRefresh folderAutoRefresh = new FolderAutoRefresh();
		/// <summary>
		/// Starts from the shared title; the constructor may append the instance name to it.
		/// </summary>
		private string appTitle = sAppTitle;
		/// <summary>
		/// Starts with sStringWatch as its value.
		/// </summary>
		private string lastFolderPath = sStringWatch;
		/// <summary>
		/// Exactly two entries. The constructor later looks them up by Id, makes the current-folder
		/// entry unselectable, and replaces the all-drives entry's IsVisible with
		/// IsSupportUniversalSearch. So the false here is only the initial value.
		/// </summary>
		private List<SearchModeItem> searchModeItems = new List<SearchModeItem>
		{
			new SearchModeItem
			{
				Id = SearchMode.SearchCurrentFolder,
				Hint = sStringSearchCurrentFolder,
                IsVisible = true
			},

			new SearchModeItem
			{
				Id = SearchMode.SearchAllDrives,
				Hint = sStringSearchAllDrives,
                IsVisible = false
			},
		};
		/// <summary>
		/// Starts empty for each window.
		/// </summary>
		private List<string> recentSearches = new List<string>();
		private List<NewDocumentItem> newDocumentItems = new List<NewDocumentItem>();
		/// <summary>
		/// Starts empty; the constructor adds nothing to it.
		/// </summary>
		private List<CancellationTokenSource> cancelTokenSources = new List<CancellationTokenSource>();

		#endregion

		/// <summary>
		/// конструктор: a start with a link opens it once the window is ready
		/// </summary>
		public MainWindowState(IView view, string urlToOpen, ILifetimeScope iocScope) : this(view, (FolderItem)null, iocScope)
		{
			// Runs only after the chained constructor has finished. Everything in that body,
			// including the banner check, runs while urlToOpen is still unset, and initialPath is
			// stored as null.
			this.urlToOpen = urlToOpen;
		}

		/// <summary>
		/// конструктор
		/// </summary>
		public MainWindowState(IView view, FolderItem initialPath, ILifetimeScope iocScope)
		{
			// Messenger, cache, login status and shared-path services are resolved before anything
			// else in the body.
			_messenger = iocScope.Resolve<IMessenger>();
			_filesCacheService = iocScope.Resolve<FilesCacheService>();
			_loginStatusProvider = iocScope.Resolve<ILoginStatusProvider>();
			_sharedPathApi = iocScope.Resolve<ISharedPathApi>();
			//Ограничим количество потоков при получении thumbnails
			var parallelRun = Environment.ProcessorCount;
			// Sets a floor of four concurrent thumbnail tasks and otherwise uses one per
			// processor. With 2 processors the limit is max(2, 4) = 4; with 12 it is 12.
			var scheduler = new LimitedConcurrencyLevelTaskScheduler(parallelRun > 4 ? parallelRun : 4);
			// Every lazily built root and folder node below gets this factory, so all thumbnail
			// loading in this window shares one concurrency limit.
			thumbnailsTaskFactory = new TaskFactory(scheduler);
			// Nothing is built until .Value is first read. Lazy<T> with its default mode runs the
			// factory once even when threads race, so every child sees the same root instance.
			sSharedRoot = new Lazy<SharedRootItem>(() =>
			{
				return new SharedRootItem(sStringShared) { TaskFactory = thumbnailsTaskFactory };
			});
			// Reading sSharedRoot.Value inside this factory builds the shared root first when the
			// child is the first node requested, so the child never gets a null parent.
			sSharedInFolderItem = new Lazy<SharedFolderItem>(() =>
			{
				return new SharedFolderItem(sStringSharedIn, SharedFolderItemType.SharedIn) { Parent = sSharedRoot.Value, TaskFactory = thumbnailsTaskFactory };
			});
			// Same pattern as the shared-in node; both children hang under the one shared root.
			sSharedOutFolderItem = new Lazy<SharedFolderItem>(() =>
			{
				return new SharedFolderItem(sStringSharedOut, SharedFolderItemType.SharedOut) { Parent = sSharedRoot.Value, TaskFactory = thumbnailsTaskFactory };
			});
			// Parent of the four quick-access folders built below.
			sQuickAccessRoot = new Lazy<RootItem>(() =>
			{
				return new RootItem(sStringQuickAccess, RootItemType.QuickAccess) { TaskFactory = thumbnailsTaskFactory };
			});
			// The favourites, history, watches and checked-out folders differ only in caption and
			// FolderType. Each forces the quick-access root into existence through its Parent
			// assignment.
			sFavouritesFolder = new Lazy<FolderItem>(() =>
			{
				return new FolderItem(sStringFavourites)
				{
					FolderType = FolderItemType.Favourites,
					Parent = sQuickAccessRoot.Value,
					TaskFactory = thumbnailsTaskFactory
				};
			});
			sHistoryFolder = new Lazy<FolderItem>(() =>
			{
				return new FolderItem(sStringHistory)
				{
					FolderType = FolderItemType.History,
					Parent = sQuickAccessRoot.Value,
					TaskFactory = thumbnailsTaskFactory
				};
			});
			sWatchesFolder = new Lazy<FolderItem>(() =>
			{
				return new FolderItem(sStringWatches)
				{
					FolderType = FolderItemType.Watches,
					Parent = sQuickAccessRoot.Value,
					TaskFactory = thumbnailsTaskFactory
				};
			});
			sCheckedOutFolder = new Lazy<FolderItem>(() =>
			{
				return new FolderItem(sStringCheckedOut)
				{
					FolderType = FolderItemType.CheckedOut,
					Parent = sQuickAccessRoot.Value,
					TaskFactory = thumbnailsTaskFactory
				};
			});

			// Only used to decorate the title. A null or empty InstanceName leaves it unchanged,
			// while "Test" gives "<title> (Test)".
			var applicationSettings = iocScope.Resolve<IApplicationSettings>();
			if (!string.IsNullOrEmpty(applicationSettings.InstanceName))
			{
				appTitle += " (" + applicationSettings.InstanceName + ")";
			}

			// Must be assigned before any Resolve call below that passes View as a TypedParameter.
			// Those calls read the property at that moment and would otherwise pass null.
			View = view;

			_clipboardHandler = iocScope.Resolve<ClipboardHandler>();
            _dbContextHelper = iocScope.Resolve<IDbContextHelper>();
			_commonService = iocScope.Resolve<CommonService>();
			_syncCommonService = iocScope.Resolve<SyncCommonService>();
            _storageListHandler = iocScope.Resolve<StorageListHandler>();

			// The same command type is resolved twice and differs only in the ClipboardMode
			// argument. Autofac matches a TypedParameter to the constructor parameter of that
			// exact type.
			_copyCommand = iocScope.Resolve<CopyCutCommand>(new TypedParameter(typeof(ClipboardMode), ClipboardMode.Copy));
			_cutCommand = iocScope.Resolve<CopyCutCommand>(new TypedParameter(typeof(ClipboardMode), ClipboardMode.Cut));
			// The window state itself is handed over as the IIsOnlineProvider, alongside the view.
			_pasteCommand = iocScope.Resolve<PasteCommand>(new TypedParameter(typeof(IIsOnlineProvider), this), new TypedParameter(typeof(IView), View));
			_uploadFileHelper = iocScope.Resolve<UploadFileHelper>(new TypedParameter(typeof(IView), View));
			_updatesManager = iocScope.Resolve<UpdatesManagerService>();

			// Receives this before FoldersTree, FilesList, SelectedFiles and the commands are
			// assigned. Anything it reads from the state during its own construction sees those
			// members unset.
			_loadContentHelper = iocScope.Resolve<LoadContentHelper>(new TypedParameter(typeof(MainWindowState), this));

			_sharedFilesLoaderFactory = iocScope.Resolve<SharedFilesLoaderFactory>();

			// Sampled once: debug mode is on only when both Left Shift and Left Ctrl are held at
			// the moment the window state is created.
			IsDebugMode = Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl);
			// НАЧАЛО установить состояние ПО УМОЛЧАНИЮ
			this.FilesViewMode = FilesViewMode.ListMode;
			// The sort mode starts as a new default instance, and the files list starts in list
			// mode.
			this.FilesSortMode = new FilesSortMode();
			this.StatusInfo = new StatusInfo();
			FoldersTree = new ObservableCollection<RootItem>();
			FilesList = new ObservableCollection<StorageItem>();
			SelectedFiles = new List<object>();
			// The breadcrumb bar starts at a single root node, which is also the current crumb.
			Breadcrumbs = new RootItem(LocaleStrings.Instance.DorviVio);
			BreadcrumbsCurrentItem = Breadcrumbs;
			// Calls the message handler directly with the current configured debug settings. The
			// initial state then goes through the same code path as later change messages.
			DebugSettingsChangedMessageHandler(new DebugSettingsChangedMessage(Configuration.Instance.Debug));
			var userSettings = Configuration.Instance.UserSettings;
			TasksQueue = new ObservableCollection<FileActivityItem>();
			HistoryItems = new ObservableCollection<HistoryItem>();
			TaskbarItem = new TaskbarItem();

			// Resolved only now, so it gets a non-null View and this as the IWaitableViewModel.
			DebugState = iocScope.Resolve<MainWindowDebugState>(new TypedParameter(typeof(IView), View), new TypedParameter(typeof(IWaitableViewModel), this));

			// КОНЕЦ установить состояние ПО УМОЛЧАНИЮ
			FoldersTree.CollectionChanged += this.FoldersTree_CollectionChanged;

			#region Инициализация КОМАНД
			// RelayCommand<T> passes the bound command parameter to the handler as T.
			FAOpenDownloadedFileCommand = new RelayCommand<FileActivityItem>(FAOpenDownloadedFileExecute);
			FileMouseLeftDoubleClickCommand = new RelayCommand<StorageItem>(FileDoubleClickExecute);

			// Selection and editing commands wrap private handlers of this class instead of
			// container-built command objects.
			SelectedFolderChanged = new DelegateCommand(SelectedFolderChangedExecute);
			SelectedFilesChanged = new DelegateCommand(SelectedFilesChangedExecute);
			SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);
			BeginningEditCommand = new RelayCommand<StorageItem>(BeginningEdit);
			RenameFileEnding = new RelayCommand<DataGridCellEditEndingEventArgs>(RenameFileEndingExecute);
			EnterKeyCommand = new DelegateCommand(EnterKeyCommandExecute);

            // Container-built commands get this through one of its interfaces. The
            // TypedParameter's type must match the parameter type the command's constructor
            // declares.
            DeleteFilesCommand = iocScope.Resolve<DeleteFilesCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this));
            // Web edit, preview and open are the same command type configured with different
            // FileActivityAction values.
            WebEditStorageFileCommand = iocScope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), this), new TypedParameter(typeof(FileActivityAction), FileActivityAction.WebEdit));
            PreviewStorageFileCommand = iocScope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), this), new TypedParameter(typeof(FileActivityAction), FileActivityAction.Preview));
            OpenStorageFileCommand = iocScope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), this), new TypedParameter(typeof(FileActivityAction), FileActivityAction.Open));
            // No FileActivityAction is supplied here, so that argument is left to the container
            // and the command's constructor.
            DownloadFilesCommand = iocScope.Resolve<DownloadFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            UploadFilesCommand = iocScope.Resolve<UploadFileCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
			BreadcrumbsCurrentItemChanged = new RelayCommand(BreadcrumbsCurrentItemChangedExecute);
			BreadCrumbsFocusCommand = new DelegateCommand(FocusBreadCrumbsExecute);
            AddToSyncCommand = iocScope.Resolve<AddToSyncCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            RemoveFromSyncCommand = iocScope.Resolve<RemoveFromSyncCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            SyncNowCommand = iocScope.Resolve<SyncNowCommand>();
            SyncTraceCommand = iocScope.Resolve<SyncTraceCommand>();
            CheckOutFileCommand = iocScope.Resolve<CheckOutFileCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            UndoCheckOutFileCommand = iocScope.Resolve<UndoCheckOutFileCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this));
            // The check-in command is a window-showing command and gets the view, not the waitable
            // state.
            CheckInFileCommand = iocScope.Resolve<ShowCheckInFileWindowCommand>(new TypedParameter(typeof(IView), View));
			ChangeFilesViewModeCommand = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
			ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);
			ListViewCancelEditingCommand = new RelayCommand<IList<object>>(ListViewCancelEditing);
			ListViewCommitEditingCommand = new RelayCommand<IList<object>>(ListViewCommitEditing);
			TasksQueueRemoveItemCommand = new RelayCommand<FileActivityItem>(TaskQueueRemoveItem);
			HistoryBackCommand = new DelegateCommand(HistoryBack);
			HistoryForwardCommand = new DelegateCommand(HistoryForward);
			HistoryItemClickCommand = new RelayCommand<HistoryItem>(HistoryItemClick);
			GotoUpLevelCommand = new DelegateCommand(GotoUpLevel);
			RefreshCurrentFolderCommand = new DelegateCommand(RefreshCurrentFolder);
			SearchCommand = new DelegateCommand(SearchInStorage);
			CancelSearchCommand = new DelegateCommand(CancelSearchInStorage);
			CloseUploadNoificationBannerCommand = new DelegateCommand(CloseUploadNoificationBannerExecute);

			DriveGroupChangeCommand = new DelegateCommand(DriveGroupChangeCommandExecute);
			DriveMoveCommand = new DelegateCommand(DriveMoveCommandExecute);
			DriveCategoryChangeCommand = new DelegateCommand(DriveCategoryChangeCommandExecute);
			DriveResetOrderCommand = new DelegateCommand(DriveResetOrderCommandExecute);

			ClipboardCopyFromStorageCommand = new RelayCommand<IList<object>>(ClipboardCopyFromStorage);
			ClipboardCutFromStorageCommand = new RelayCommand<IList<object>>(ClipboardCutFromStorage);
			ClipboardPasteToStorageCommand = new RelayCommand<FolderItem>(ClipboardPasteToStorage);
			// Two CopyPathCommand instances are created; the second differs only by
			// IsPlainTextModel = true.
			CopyPathCommand = new CopyPathCommand(this);
			NewFolderCommand = new NewFolderCommand();
			CopyPlainPathCommand = new CopyPathCommand(this) { IsPlainTextModel = true };
			SendAsLinkCommand = new SendAsLinkCommand(this);

			NewDocumentCommand = iocScope.Resolve<NewDocumentCommand>(new TypedParameter(typeof(IView), View));
            ClearTasksQueueCommand = iocScope.Resolve<ClearTasksQueueCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
            // Built directly with the view rather than resolved from the scope.
            ItemCancelCommand = new ItemCancelCommand(View);
			TagDocumentsCommand = iocScope.Resolve<TagDocumentsCommand>(new TypedParameter(typeof(IView), View));
			ShowFileWatchCommand = iocScope.Resolve<ShowFileWatchCommand>(new TypedParameter(typeof(IView), View));
			ShowCreateWorkflowCommand = iocScope.Resolve<ShowCreateWorkflowCommand>(new TypedParameter(typeof(IView), View));
			ShowManageWorkflowsCommand = iocScope.Resolve<ShowManageWorkflowsCommand>(new TypedParameter(typeof(IView), View));
			ShowReviewShareRequestsCommand = iocScope.Resolve<ShowReviewShareRequestsCommand>(new TypedParameter(typeof(IView), View));
			// Loaded and Unloaded are exposed as commands bound from the view, not as event
			// handlers.
			LoadedCommand = new DelegateCommand(Loaded);
			ClosePreviewIfOpenedCommand = new RelayCommand(ClosePreviewIfOpened);
			UnloadedCommand = new DelegateCommand(Unloaded);

			AddToBackupCommand = iocScope.Resolve<AddToBackupCommand>(new TypedParameter(typeof(IView), View));

			ShowSettingsCommand = iocScope.Resolve<ShowSettingsCommand>();
			NewMainWindowCommand = iocScope.Resolve<NewMainWindowCommand>();
			// Versions open through a generic modal-window command parameterised by controller,
			// window and state types. Notifications use a non-modal window command.
			ShowVersionsCommand = iocScope.Resolve<ShowModalWindowCommand<WindowController<FileVersionsWindow, FileVersionsWindowState>>>();
			ShowNotificationsCommand = iocScope.Resolve<ShowWindowCommand<NotificationsWindowController>>();

			// Create and edit share are one command type, distinguished by CreateShareWindowMode.
			CreateShareCommand = iocScope.Resolve<EditShareCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this), new TypedParameter(typeof(CreateShareWindowMode), CreateShareWindowMode.Create));
            EditShareCommand = iocScope.Resolve<EditShareCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this), new TypedParameter(typeof(CreateShareWindowMode), CreateShareWindowMode.Edit));
            ShowManagePermissionsCommand = iocScope.Resolve<ShowManagePermissionsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this));
            RemoveMyAccessCommand = iocScope.Resolve<RemoveMyAccessCommand>();
            ShowPermissionsCommand = iocScope.Resolve<ShowPermissionsCommand>();
            ShowDriveInfoCommand = iocScope.Resolve<ShowDriveInfoCommand>();
            AddFavouriteItemsCommand = iocScope.Resolve<AddFavouriteItemsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this));
            DeleteFavouriteItemsCommand = iocScope.Resolve<DeleteFavouriteItemsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), this));
			OpenFileLocationCommand = new DelegateCommand(OpenFileLocation);
			OpenLocalFileLocationCommand = iocScope.Resolve<OpenLocalFileLocationCommand>(new TypedParameter(typeof(IView), View));


			#endregion


			#region Инициализация VIEW MODELS
			// The shared-files state asks for the concrete MainWindowState, while the other child
			// states take IMainWindowState. Each TypedParameter type follows the constructor it
			// targets.
			SharedFilesState = iocScope.Resolve<SharedFilesUCState>(new TypedParameter(typeof(MainWindowState), this));
            RecycleBinState = iocScope.Resolve<RecycleBinUCState>(new TypedParameter(typeof(IMainWindowState), this));
            FavouritesState = iocScope.Resolve<FavouritesUCState>(new TypedParameter(typeof(IMainWindowState), this));
            HistoryState = iocScope.Resolve<HistoryUCState>(new TypedParameter(typeof(IMainWindowState), this));
            WatchesState = iocScope.Resolve<WatchesUCState>(new TypedParameter(typeof(IMainWindowState), this));
            CheckedOutState = iocScope.Resolve<CheckedOutFilesUCState>(new TypedParameter(typeof(IMainWindowState), this));
			// Subscribed only after the state exists, so property changes raised during its
			// construction are not seen here.
			SharedFilesState.PropertyChanged += SharedFilesState_PropertyChanged;
			#endregion


			#region поля экрана состояния (StatusBar)

			// Status bar fields start with no current position and nothing selected, matching the
			// empty SelectedFiles list created above.
			CurrentPosition = -1;
			IsNothingSelected = true;
			isAllFilesAndFoldersSelected = false;

			#endregion

			// The search modes the rules below look up by Id are the two items built above.
			SearchModes = searchModeItems;
			// The default is all-drives search, even though that entry's visibility depends on
			// IsSupportUniversalSearch set just below.
			SearchMode = SearchMode.SearchAllDrives;

            // Entries are looked up by Id in the list assigned above. The current-folder mode
            // stays visible but cannot be chosen.
            GetSearchModeItem(SearchMode.SearchCurrentFolder).IsSelectable = false;
            // Evaluated once here, so the all-drives entry shows only if universal search is
            // supported when the window state is built.
            GetSearchModeItem(SearchMode.SearchAllDrives).IsVisible = IsSupportUniversalSearch;

			// Null when the link constructor was used; that path stores urlToOpen instead, after
			// this body returns.
			this.initialPath = initialPath;
            // Runs last, once the services, default state and commands above are in place.
            CheckUploadFileNotificationBannerVisibility();
		}

	}
}
