/*
 * Builds the explorer window's fixed navigation nodes and relays the window's properties to
 * backing members. The shared root and quick-access root are created first; the shared-in/out and
 * favourites, history, watches and checked-out folders each take their parent from that root's
 * Value and share thumbnailsTaskFactory. Localized labels come from the application resource
 * dictionary. A few methods carry real logic: stopping the file watcher when the open folder
 * leaves sync, queuing startup navigation on the UI dispatcher, restarting the window when the
 * backend changes, counting concurrent loads, and filtering drive categories. Most other members
 * are plain get/set pairs over the fields at the end.
 */
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.Core;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.Explorer.Extensions;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Sync.Services;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common;
using GalsaRio.Common.Config;
using GalsaRio.Common.Interfaces;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
{
        /// <summary>
        /// Stops watching the file system when the folder shown in the window, or any folder above
        /// it, is removed from sync; file items and messages without an item are ignored.
        /// </summary>
        private void RemoveFromSyncMessageHandler(RemoveFromSyncMessage message)
        {
            // With nothing open there is no watcher for this folder to drop, so the method returns
            // before reading either path.
            if (CurrentFolder == null) return;
            var messageItem = message?.StorageItem;
            if (messageItem == null || !messageItem.IsFolder) return;
            var modifiedRelativePath = messageItem.RelativePath;
            var curRelativePath = CurrentFolder.RelativePath;

            if (messageItem.IsFolder)
            {
                // Match is case-insensitive under the current culture. With "Docs" removed, "Docs"
                // and "Docs\Reports" both stop the watcher, but "DocsOld" does not, because the
                // prefix test appends a backslash before comparing.
                if (curRelativePath.Equals(modifiedRelativePath, StringComparison.CurrentCultureIgnoreCase) ||
                    curRelativePath.StartsWith($"{modifiedRelativePath}\\", StringComparison.CurrentCultureIgnoreCase))
                    fileSystemMonitor.RemoveWatcher();
            }
        }

        /// <summary>
        /// Top of the shared tree; the shared-in and shared-out folders below name its Value as
        /// their parent.
        /// </summary>
        private SharedRootItem CreateSharedRootItem()
        {
            return new SharedRootItem(sStringShared) { TaskFactory = thumbnailsTaskFactory };
        }

        /// <summary>
        /// Parent is read from sSharedRoot.Value when this runs, so the folder hangs under whatever
        /// shared root that holder yields.
        /// </summary>
        private SharedFolderItem CreateSharedInFolder()
        {
            return new SharedFolderItem(sStringSharedIn, SharedFolderItemType.SharedIn) { Parent = sSharedRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        private SharedFolderItem CreateSharedOutFolder()
        {
            return new SharedFolderItem(sStringSharedOut, SharedFolderItemType.SharedOut) { Parent = sSharedRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        /// <summary>
        /// Quick-access root; the favourites, history, watches and checked-out folders below are
        /// parented to sQuickAccessRoot.Value.
        /// </summary>
        private RootItem CreateQuickAccessRoot()
        {
            return new RootItem(sStringQuickAccess, RootItemType.QuickAccess) { TaskFactory = thumbnailsTaskFactory };
        }

        /// <summary>
        /// Each quick-access folder differs only in its label and FolderType, which tells the
        /// folders apart.
        /// </summary>
        private FolderItem CreateFavouritesFolder()
        {
            return new FolderItem(sStringFavourites) { FolderType = FolderItemType.Favourites, Parent = sQuickAccessRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        private FolderItem CreateHistoryFolder()
        {
            return new FolderItem(sStringHistory) { FolderType = FolderItemType.History, Parent = sQuickAccessRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        private FolderItem CreateWatchesFolder()
        {
            return new FolderItem(sStringWatches) { FolderType = FolderItemType.Watches, Parent = sQuickAccessRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        private FolderItem CreateCheckedOutFolder()
        {
            return new FolderItem(sStringCheckedOut) { FolderType = FolderItemType.CheckedOut, Parent = sQuickAccessRoot.Value, TaskFactory = thumbnailsTaskFactory };
        }

        /// <summary>
        /// Raises the event with the current IsOnline value, so handlers receive the state at the
        /// moment of raising rather than tracking it themselves.
        /// </summary>
        private void RaiseNetworkAvailabilityChanged()
        {
            NetworkAvailabilityChanged(IsOnline);
        }

        /// <summary>
        /// Signature fits a task continuation; the finished task is ignored and only initialPath
        /// and urlToOpen decide what opens. InvokeAsync queues each action on the UI dispatcher
        /// without waiting, so the navigation is queued before the link when both are set.
        /// </summary>
        private void OpenStartupTargets(Task t)
        {
            if (initialPath != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() => { NavigateToItem(initialPath, initialPath.Root); });
            }
            if (urlToOpen != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() => { StarEsLink(urlToOpen); });
            }
        }

        /// <summary>
        /// Order matters: the message box blocks until dismissed, then a new main window is opened,
        /// and only after that is this window's View.Window closed.
        /// </summary>
        private void RestartWindowOnBackendChange()
        {
            MessageBoxEs.Show("Backend version changed, window will re-opened!");
            NewMainWindowCommand.Execute(null);
            new CloseWindowCommand().Execute(this.View.Window);
        }

        /// <summary>
        /// Pairs a new-document template with NewDocumentCommand so the item can invoke the command
        /// for its own template.
        /// </summary>
        private NewDocumentItem CreateNewDocumentItem(NewDocument d)
        {
            return new NewDocumentItem(d, NewDocumentCommand);
        }

        private void ReloadSharedStorages()
        {
            this.RefreshSharedStorages();
        }

        /// <summary>
        /// Passes the open folder together with a snapshot of the items marked IsSelected; when
        /// FilesList is null the selection argument is null rather than an empty list.
        /// </summary>
        private Task ExecuteFolderChangeForSelection()
        {
            return this.SelectedFolderChangedExecute(this.CurrentFolder, this.FilesList?.Where(f => f.IsSelected).ToList());
        }

        private NewDocumentItem CreateNewDocumentEntry(NewDocument d)
        {
            return new NewDocumentItem(d, NewDocumentCommand);
        }

        /// <summary>
        /// Direct cast: a missing key yields null, but a value that is not a string throws
        /// InvalidCastException, unlike the accessors below that use as and yield null.
        /// </summary>
        private static string GetAppTitleResource()
        {
            return (string)Application.Current.Resources["StringAppTitle"];
        }

        /// <summary>
        /// Each label lookup returns null if the key is missing or the resource is not a string, so
        /// callers must tolerate a null label.
        /// </summary>
        private static string GetSharedResource()
        {
            return Application.Current.Resources["StringShared"] as string;
        }

        private static string GetSharedInResource()
        {
            return Application.Current.Resources["StringSharedIn"] as string;
        }

        private static string GetSharedOutResource()
        {
            return Application.Current.Resources["StringSharedOut"] as string;
        }

        private static string GetSearchAllDrivesResource()
        {
            return Application.Current.Resources["StringSearchAllDrives"] as string;
        }

        private static string GetSearchCurrentFolderResource()
        {
            return Application.Current.Resources["StringSearchCurrentFolder"] as string;
        }

        private static string GetQuickAccessResource()
        {
            return Application.Current.Resources["StringQuickAccess"] as string;
        }

        private static string GetFavouritesResource()
        {
            return Application.Current.Resources["StringFavourites"] as string;
        }

        private static string GetHistoryResource()
        {
            return Application.Current.Resources["StringHistory"] as string;
        }

        private static string GetWatchesResource()
        {
            return Application.Current.Resources["StringWatches"] as string;
        }

        private static string GetCreateWorkflowResource()
        {
            return Application.Current.Resources["StringCreateWorkflow"] as string;
        }

        private static string GetWatchResource()
        {
            return Application.Current.Resources["StringWatch"] as string;
        }

        private static string GetCheckedOutResource()
        {
            return Application.Current.Resources["StringCheckedOut"] as string;
        }

        /// <summary>
        /// Reads the root path from _commonService on every call, so a change there shows up on the
        /// next read.
        /// </summary>
        private string GetCommonRootPath()
        {
            return _commonService.RootPath;
        }

        /// <summary>
        /// This and the accessors that follow read or write one member directly and add no logic of
        /// their own; any change notification comes from that member.
        /// </summary>
        private bool GetIsSearchEnabled()
        {
            return Toggle05;
        }

        private void SetIsSearchEnabled(bool value)
        {
            Toggle05 = value;
        }

        private bool GetIsFileCountVisible()
        {
            return Toggle07;
        }

        private void SetIsFileCountVisible(bool value)
        {
            Toggle07 = value;
        }

        private bool GetIsPreviewShown()
        {
            return Toggle15;
        }

        private void SetIsPreviewShown(bool value)
        {
            Toggle15 = value;
        }

        private bool GetIsDetailsShown()
        {
            return Toggle16;
        }

        private void SetIsDetailsShown(bool value)
        {
            Toggle16 = value;
        }

        private bool GetIsNavigationPaneShown()
        {
            return Toggle17;
        }

        private void SetIsNavigationPaneShown(bool value)
        {
            Toggle17 = value;
        }

        private bool? GetIsAllDrivesSearch()
        {
            return OnlineState;
        }

        private void SetIsAllDrivesSearch(bool? value)
        {
            OnlineState = value;
        }

        private string GetSearchText()
        {
            return CurrentPath;
        }

        private void SetSearchText(string value)
        {
            CurrentPath = value;
        }

        private string GetSearchScope()
        {
            return SearchText2;
        }

        private void SetSearchScope(string value)
        {
            SearchText2 = value;
        }

        private bool GetIsSortAscending()
        {
            return IsTransferring;
        }

        private void SetIsSortAscending(bool value)
        {
            IsTransferring = value;
        }

        /// <summary>
        /// Reports loading while loadingCounter is above zero, so overlapping loads keep the flag
        /// on until the count falls back to zero.
        /// </summary>
        private bool GetIsLoading()
        {
            return loadingCounter > 0;
        }

        /// <summary>
        /// Each true increments and each false decrements activeLoadCount atomically, so calls from
        /// several threads must be balanced one false per true. A notification for "IsLoadingFiles"
        /// is raised after every call, even if the flag's value did not change.
        /// </summary>
        private void SetIsLoadingFiles(bool value)
        {
            if (value)
                Interlocked.Increment(ref activeLoadCount);
            else
                Interlocked.Decrement(ref activeLoadCount);
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "IsLoadingFiles");
        }

        /// <summary>
        /// Indexes SearchModes with _searchSelectedIndex; an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private SearchModeItem GetSelectedSearchModeItem()
        {
            return SearchModes[_searchSelectedIndex];
        }

        /// <summary>
        /// A null item does not clear the mode: SearchMode is set to the Id of the entry at
        /// _searchSelectedIndex instead, which throws if that index is out of range.
        /// </summary>
        private void SetSearchModeFromItem(SearchModeItem value)
        {
            this.SearchMode = value != null ? value.Id : SearchModes[_searchSelectedIndex].Id;
        }

        private List<string> GetSelectedPaths()
        {
            return SearchHistoryTermsTracked;
        }

        private void SetSelectedPaths(List<string> value)
        {
            SearchHistoryTermsTracked = value;
        }

        private List<NewDocumentItem> GetNewDocumentItems()
        {
            return NewDocumentItemsTracked;
        }

        private void SetNewDocumentItems(List<NewDocumentItem> value)
        {
            NewDocumentItemsTracked = value;
        }

        /// <summary>
        /// Works on the list object held by the settings instance, not a copy, so both edits
        /// persist in the settings. Entries without an Id are removed, then an entry with Color
        /// "None" and no Id is appended; because that entry has no Id, the next call removes it
        /// before adding it again. A null or empty list is returned untouched, with no "None"
        /// entry.
        /// </summary>
        private List<DriveCategory> GetDriveCategories()
        {
            var categories = SettingsBase<Configuration>.Instance.DriveCategories;
            if (categories != null && categories.Count > 0)
            {
                categories.RemoveAll(c => !c.Id.HasValue);
                categories.Add(new DriveCategory { Color = "None" });
            }
            return categories;
        }

        private FilesViewMode GetFilesViewMode()
        {
            return FilesViewModeTracked;
        }

        private void SetFilesViewMode(FilesViewMode value)
        {
            FilesViewModeTracked = value;
        }

        private FilesSortMode GetFilesSortModeValue()
        {
            return FilesSortModeTracked;
        }

        private void SetFilesSortModeValue(FilesSortMode value)
        {
            FilesSortModeTracked = value;
        }

        /// <summary>
        /// Hands back FilesSortMode typed as its base class, letting sort code use it without
        /// knowing the concrete type.
        /// </summary>
        private SortModeBase GetSortModeBase()
        {
            return this.FilesSortMode;
        }

        private ObservableCollection<RootItem> GetRootItems()
        {
            return RootItemsTracked;
        }

        private void SetRootItems(ObservableCollection<RootItem> value)
        {
            RootItemsTracked = value;
        }

        private ObservableCollection<StorageItem> GetStorageItems()
        {
            return StorageItemsTracked;
        }

        private void SetStorageItems(ObservableCollection<StorageItem> value)
        {
            StorageItemsTracked = value;
        }

        /// <summary>
        /// Yields the file list only while list mode is on and null otherwise, so a view bound here
        /// shows nothing in other modes.
        /// </summary>
        private ObservableCollection<StorageItem> GetListModeFiles()
        {
            return IsStorageListMode ? FilesList : null;
        }

        /// <summary>
        /// Same gating as the list-mode accessor, keyed on icons mode.
        /// </summary>
        private ObservableCollection<StorageItem> GetIconsModeFiles()
        {
            return IsStorageIconsMode ? FilesList : null;
        }

        private IList<object> GetSelectedItems()
        {
            return SelectedFileItemsTracked;
        }

        private void SetSelectedItems(IList<object> value)
        {
            SelectedFileItemsTracked = value;
        }

        private IList<object> GetCheckedItems()
        {
            return CheckedItemsTracked;
        }

        private void SetCheckedItems(IList<object> value)
        {
            CheckedItemsTracked = value;
        }

        private object GetSelectedObject()
        {
            return DropTargetItemTracked;
        }

        private void SetSelectedObject(object value)
        {
            DropTargetItemTracked = value;
        }

        private FolderItem GetPinnedFolder()
        {
            return RootFolderTracked;
        }

        private void SetPinnedFolder(FolderItem value)
        {
            RootFolderTracked = value;
        }

        private FolderItem GetSharedFolderTarget()
        {
            return CurrentFolderTracked;
        }

        private void SetSharedFolderTarget(FolderItem value)
        {
            CurrentFolderTracked = value;
        }

        private FolderItem GetNavigationFolder()
        {
            return PreviousFolderTracked;
        }

        private void SetNavigationFolder(FolderItem value)
        {
            PreviousFolderTracked = value;
        }

        private SharedFilesUCState GetSharedFilesState()
        {
            return SharedFilesStateTracked;
        }

        private void SetSharedFilesState(SharedFilesUCState value)
        {
            SharedFilesStateTracked = value;
        }

        private FavouritesUCState GetFavouritesState()
        {
            return FavouritesStateTracked;
        }

        private void SetFavouritesState(FavouritesUCState value)
        {
            FavouritesStateTracked = value;
        }

        private HistoryUCState GetHistoryState()
        {
            return HistoryStateTracked;
        }

        private void SetHistoryState(HistoryUCState value)
        {
            HistoryStateTracked = value;
        }

        private WatchesUCState GetWatchesState()
        {
            return WatchesStateTracked;
        }

        private void SetWatchesState(WatchesUCState value)
        {
            WatchesStateTracked = value;
        }

        private CheckedOutFilesUCState GetCheckedOutState()
        {
            return CheckedOutFilesStateTracked;
        }

        private void SetCheckedOutState(CheckedOutFilesUCState value)
        {
            CheckedOutFilesStateTracked = value;
        }

        private RecycleBinUCState GetRecycleBinState()
        {
            return RecycleBinState2;
        }

        private void SetRecycleBinState(RecycleBinUCState value)
        {
            RecycleBinState2 = value;
        }

        /// <summary>
        /// Reads the current clipboard entry from _clipboardHandler on each call instead of storing
        /// it.
        /// </summary>
        private ClipboardItem GetClipboardItem()
        {
            return _clipboardHandler.Clipboard;
        }

        private ObservableCollection<FileActivityItem> GetFileActivityItems()
        {
            return FileActivityItems;
        }

        private void SetFileActivityItems(ObservableCollection<FileActivityItem> value)
        {
            FileActivityItems = value;
        }

        private StatusInfo GetStatusInfo()
        {
            return Status;
        }

        private void SetStatusInfo(StatusInfo value)
        {
            Status = value;
        }

        private ObservableCollection<HistoryItem> GetHistoryItems()
        {
            return History;
        }

        private void SetHistoryItems(ObservableCollection<HistoryItem> value)
        {
            History = value;
        }

        private string GetLastStatusText()
        {
            return StatusText;
        }

        private void SetLastStatusText(string value)
        {
            StatusText = value;
        }

        private TaskbarItem GetTaskbarItemState()
        {
            return TaskbarInfo;
        }

        private void SetTaskbarItemState(TaskbarItem value)
        {
            TaskbarInfo = value;
        }

        /// <summary>
        /// Read-only: no setter exists for the debug state.
        /// </summary>
        private MainWindowDebugState GetDebugState()
        {
            return DebugState;
        }

        /// <summary>
        /// With "Projects\Alpha" open the title is "Projects\Alpha - " followed by appTitle; with
        /// no folder it is appTitle alone.
        /// </summary>
        private string BuildWindowTitle()
        {
            return (CurrentFolder != null ? $"{CurrentFolder.RelativePath} - " : "") + appTitle;
        }

        private ICommand GetRefreshCommand()
        {
            return OpenFileCommand;
        }

        private void SetRefreshCommand(ICommand value)
        {
            OpenFileCommand = value;
        }

        private ICommand GetOpenCommand()
        {
            return CopyCommand;
        }

        private void SetOpenCommand(ICommand value)
        {
            CopyCommand = value;
        }

        private ICommand GetCopyCommand()
        {
            return PasteCommand;
        }

        private void SetCopyCommand(ICommand value)
        {
            PasteCommand = value;
        }

        private ICommand GetPasteCommand()
        {
            return DeleteCommand;
        }

        private void SetPasteCommand(ICommand value)
        {
            DeleteCommand = value;
        }

        private ICommand GetDeleteCommand()
        {
            return RenameCommand;
        }

        private void SetDeleteCommand(ICommand value)
        {
            RenameCommand = value;
        }

        private ICommand GetRenameCommand()
        {
            return RefreshCommand;
        }

        private void SetRenameCommand(ICommand value)
        {
            RefreshCommand = value;
        }

        private ICommand GetSelectAllCommand()
        {
            return NavigateUpCommand;
        }

        private void SetSelectAllCommand(ICommand value)
        {
            NavigateUpCommand = value;
        }

        private ICommand GetNavigateUpCommand()
        {
            return NavigateBackCommand;
        }

        private void SetNavigateUpCommand(ICommand value)
        {
            NavigateBackCommand = value;
        }

        private ICommand GetNavigateBackCommand()
        {
            return NavigateForwardCommand;
        }

        private void SetNavigateBackCommand(ICommand value)
        {
            NavigateForwardCommand = value;
        }

        private ICommand GetNavigateForwardCommand()
        {
            return NewFolderCommand2;
        }

        private void SetNavigateForwardCommand(ICommand value)
        {
            NewFolderCommand2 = value;
        }

        private ICommand GetSearchCommand()
        {
            return ShareCommand;
        }

        private void SetSearchCommand(ICommand value)
        {
            ShareCommand = value;
        }

        private ICommand GetShareCommand()
        {
            return SendCommand;
        }

        private void SetShareCommand(ICommand value)
        {
            SendCommand = value;
        }

        // Backing members the pieces of this class read and write (declared nowhere else).
        private ICommand CopyCommand;
        /// <summary>
        /// Fields here hold their values directly; nothing in this class raises a change
        /// notification when one is assigned.
        /// </summary>
        private ICommand DeleteCommand;
        /// <summary>
        /// Activity entries are replaced as a whole collection through the setter above, not
        /// rebuilt here.
        /// </summary>
        private ObservableCollection<FileActivityItem> FileActivityItems;
        private ObservableCollection<HistoryItem> History;
        private ICommand NavigateBackCommand;
        private ICommand NavigateForwardCommand;
        private ICommand NavigateUpCommand;
        private ICommand NewFolderCommand2;
        private ICommand OpenFileCommand;
        private ICommand PasteCommand;
        /// <summary>
        /// Recycle-bin state exposed through the recycle-bin accessor pair.
        /// </summary>
        private RecycleBinUCState RecycleBinState2;
        private ICommand RefreshCommand;
        private ICommand RenameCommand;
        private ICommand SendCommand;
        private ICommand ShareCommand;
        /// <summary>
        /// Status info and StatusText are separate fields, so setting one leaves the other
        /// unchanged.
        /// </summary>
        private StatusInfo Status;
        private string StatusText;
        /// <summary>
        /// Taskbar state is stored as given; its accessor pair performs no check.
        /// </summary>
        private TaskbarItem TaskbarInfo;
    }
