/*
 * Keeps the main window's view state in step with outside events: file changes on disk, network
 * availability and messages from the app's messenger. Loaded wires it all up: it subscribes to
 * file activity and clipboard events, registers the message handlers, asks for the current
 * conflict count, network status and login features, and starts the file monitor and folder
 * auto-refresh. It then runs Initialize off the UI thread. A network change goes from the message
 * handler to NetworkAvailabilityChanged on the dispatcher, which trims the tree and the current
 * view when offline. Disk changes to synced files in the current folder refresh their dates and
 * size, and failures go to HandleException.
 */
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.Core;
using DorviVio.Desktop.UI.Support;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Exceptions;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Messaging;
using DorviVio.Windows.LocalStore.Models;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Sync.Messages;
using DorviVio.Windows.Sync.Tasks;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common.Messages;
using GalsaRio.Common.Utils;
using GalsaRio.Log;
using Microsoft.WindowsAPICodePack.Dialogs;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using TaskbarIcon = Hardcodet.Wpf.TaskbarNotification.TaskbarIcon;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Common.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState
{
    #region Methods

    /// <summary>
    /// Reacts to a batch of filtered watcher events by refreshing the dates and size of the
    /// matching synced files shown in the current folder; other events are ignored.
    /// </summary>
    private void FileSystemMonitor_FileChangesFiltered(List<RenamedEventArgs> events)
    {
        try
        {
            // With no folder open there is no list to update, so the whole batch is dropped.
            if (CurrentFolder != null)
            {
                var rootPath = RootPath;
                var currentPathRelative = CurrentFolder.RelativePath;
                // Several events for one file collapse into one path, so each file is read and
                // updated once per batch.
                var fileSystemEvents = events.GroupBy(e => e.FullPath).Select(e => e.First().FullPath);
                Logger.Debug($" * Events (grouped):\n - {String.Join("\n - ", fileSystemEvents)}");
                foreach (var path in fileSystemEvents)
                {
                    // Paths outside the root cannot belong to the current folder; the remainder
                    // after the root is compared with the folder's relative path.
                    if (path.StartsWith(rootPath))
                    {
                        var relativePath = path.Substring(rootPath.Length);
                        StorageItem? storageItem = null;
                        // The match needs a separator (the watcher's, a backslash on Windows) right
                        // after the folder path and none after that. For example, with current
                        // folder "\Docs", "\Docs\a.txt" matches while "\Docs\Sub\a.txt" and
                        // "\Docs2\a.txt" do not.
                        if (relativePath.StartsWith(currentPathRelative + Path.DirectorySeparatorChar) && relativePath.IndexOf(Path.DirectorySeparatorChar, currentPathRelative.Length + 1) == -1)
                        {
                            var fileName = relativePath.Substring(currentPathRelative.Length + 1);
                            // Titles are matched exactly. If two items share the title,
                            // SingleOrDefault throws, and the outer catch reports the error for
                            // the whole batch.
                            storageItem = FilesList.SingleOrDefault(f => f.Title.Equals(fileName));
                            // Folders and files that are not synced keep their listed values.
                            if (storageItem != null && storageItem is FileItem && storageItem.IsSynced)
                            {
                                // The disk values are read here, on the event's thread, and only
                                // the finished values are handed to the dispatcher. If the file is
                                // gone by now, FileInfo.Length throws into the outer catch.
                                var fileInfo = new FileInfo(path);
                                var lastWriteTime = fileInfo.LastWriteTime;
                                var creationTime = fileInfo.CreationTime;
                                var fileSize = fileInfo.Length;
                                var _storageItem = storageItem;
                                // Item properties are bound to the UI, so they are set on the
                                // dispatcher thread (at Normal priority, as InvokeAsync would; this
                                // overload Mono's WindowsBase has too). A failure there is only
                                // logged, because the outer catch has already returned.
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    try
                                    {
                                        _storageItem.Modified = lastWriteTime;
                                        _storageItem.Created = creationTime;
                                        _storageItem.Size = fileSize;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Warn(ex);
                                    }
                                }));
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    private void NetworkStatusChangedMessageHandler(NetworkStatusChangedMessage message)
    {
        try
        {
            // The change test runs before the assignment. The recycle bin gets the status on every
            // message, while the heavier refresh runs only when the value flips.
            var isStatusChanged = IsOnline != message.IsAvailable;
            IsOnline = message.IsAvailable;
            RecycleBinState.IsOnline = IsOnline;
            if (isStatusChanged)
            {
                // With no running Application or dispatcher this is skipped. The lambda reads
                // IsOnline when it runs, not when it is queued.
                System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() => NetworkAvailabilityChanged(IsOnline));
            }
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// Brings the tree and the current view into line with the network state; it runs on the
    /// dispatcher because it edits bound collections.
    /// </summary>
    private void NetworkAvailabilityChanged(bool isOnline)
    {
        try
        {
            // Offline, a subfolder can stay open only if its root still holds synced items.
            // Otherwise the view moves to the root and the lists are emptied. A null Root also
            // fails the test, which leaves CurrentFolder null.
            if (IsOnline == false)
            {
                if (CurrentFolder != null && CurrentFolder is FolderItem folderItem && folderItem is not RootItem)
                {
                    if (folderItem.Root?.HasSyncedItems != true)
                    {
                        CurrentFolder = folderItem.Root;

                        FilesList.Clear();
                        SharedFilesState.SharedFiles.Clear();
                    }
                }
            }

            // The tree is copied to a list first, so List.ForEach can be used.
            FoldersTree.ToList().ForEach(rootItem =>
            {
                // Offline roots without synced items lose their children, since nothing local can
                // fill them. Every root's overlay is redrawn either way.
                if (isOnline == false && rootItem.HasSyncedItems == false)
                {
                    rootItem.Folders.Clear();
                    rootItem.Files.Clear();
                }
                rootItem.UpdateOverlayIcon();
            });

            // Replays the folder selection with the files still selected, so the views that depend
            // on it match the new state.
            SelectedFolderChangedExecute(CurrentFolder, FilesList.Where(f => f.IsSelected).ToList());
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    /// <summary>
    /// Wires the window to its event sources once the view has loaded.
    /// </summary>
    [Log]
    private void Loaded(object parameter)
    {
        // The file activity and clipboard subscriptions are made only when the app instance
        // exists.
        if (App.Instance != null)
        {
            App.Instance.FileActivityHandler.TaskAdded += FileActivityHandler_TaskAdded;
            App.Instance.FileActivityHandler.TaskRemoved += FileActivityHandler_TaskRemoved;
            App.Instance.FileActivityHandler.TaskFinished += FileActivityHandler_TaskFinished;
            App.Instance.FileActivityHandler.TaskStarted += FileActivityHandler_TaskStarted;

            _clipboardHandler.Clipboard.PropertyChanged += Clipboard_PropertyChanged;
        }

        // Each handler below is registered before its current value is requested, so a change sent
        // in between is not lost. MVVM Light's Send is synchronous, so Count is filled by the time
        // it is read.
        _messenger.Register<ConflictFilesChangedMessage>(this, ConflictFilesChangedMessageHandler);
        var getConflictFilesMessage = new GetConflictFilesMessage();
        _messenger.Send(getConflictFilesMessage);
        ConflictFilesChangedMessageHandler(new ConflictFilesChangedMessage(getConflictFilesMessage.Count, false));

        _messenger.Register<NetworkStatusChangedMessage>(this, NetworkStatusChangedMessageHandler);
        // The request carries the handler as a callback, so the current status arrives through the
        // same path as later changes.
        _messenger.Send(new GetNetworkStatusMessage(NetworkStatusChangedMessageHandler));

        _messenger.Register<FileSyncingMessage>(this, FileSyncingMessageHandler);
        _messenger.Register<FolderSyncingMessage>(this, FolderSyncingMessageHandler);
        _messenger.Register<UpdateOverlayMessage>(this, UpdateOverlayMessageHandler);
        _messenger.Register<UpdateStorageItemMessage>(this, UpdateStorageItemMessageHandler);
        _messenger.Register<StoragesChangedMessage>(this, StoragesChangedMessageHandler);
        // The drives the settings already hold are listed now; the message brings later changes.
        RefreshStoragesListInternal(DorviVio.Windows.Common.Config.Configuration.Instance.Storages.ConvertAll(s => s.ToStorageInfo()));
        _messenger.Register<UpdateSharedInVisibilityMessage>(this, UpdateSharedInVisibilityMessageHandler);
        _messenger.Register<SharedOutItemUpdatedMessage>(this, SharedOutItemUpdatedMessageHandler);
        _messenger.Register<FileRequestCreatedMessage>(this, FileRequestCreatedMessageHandler);
        _messenger.Register<RemoveFromSyncMessage>(this, RemoveFromSyncMessageHandler);
        _messenger.Register<PolicySettingsUpdatedMessage>(this, PolicySettingsUpdatedMessageHandler);
        // The token limits this handler to SyncOptions messages sent with the downloads context's
        // tag.
        _messenger.Register<DbItemMessage<SyncOptions>>(this, DownloadsDbContext.TAG, SyncOptionsChangedMessageHandler);
        _messenger.Register<UpdateDriveMessage>(this, UpdateDriveMessageHandler);
        _messenger.Register<DebugSettingsChangedMessage>(this, DebugSettingsChangedMessageHandler);
        _messenger.Register<RefreshCurrentFolderMessage>(this, RefreshCurrentFolderMessageHandler);
        _messenger.Register<ShareLoginResultMessage>(this, ShareLoginResultMessageHandler);
        _messenger.Register<BackupMessage>(this, AddToBackupMessageHandler);
        _messenger.Register<NotificationsStatusMessage>(this, NotificationsStatusMessageHandler);
        _messenger.Register<ApiVersionChangedMessage>(this, ApiVersionChangedMessageHandler);
        _messenger.Register<LoginFeaturesChangedMessage>(this, LoginFeaturesChangedMessageHandler);
        _messenger.Send(new GetLoginFeaturesMessage(LoginFeaturesChangedMessageHandler));

        // The monitor is created here, after the handlers, and each call makes a new one.
        fileSystemMonitor = new FileSystemMonitor();
        fileSystemMonitor.FileChangesFiltered += FileSystemMonitor_FileChangesFiltered;

        folderAutoRefresh.AutoRefresh += FolderAutoRefresh_AutoRefresh;

        // The continuation has no options, so it runs whether Initialize completes or faults.
        // Navigation and link opening are sent back to the dispatcher because they touch the UI.
        Task.Run(Initialize).ContinueWith(t =>
        {
            if (initialPath != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() => NavigateToItem(initialPath, initialPath.Root, null));
            }
            if (urlToOpen != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() => StarEsLink(urlToOpen));
            }
        });

        // Uses IsOnline as it stands after the status request above; if it is not true yet, this
        // method checks for no update.
        if (IsOnline == true)
        {
            _updatesManager.CheckAndShowUpdateNowWindow();
        }
    }
    #endregion

    /// <summary>
    /// Logs a failure of a window action and shows its message in this window.
    /// </summary>
    private void HandleException(Exception ex)
    {
        Logger.Error(ex);
        // Without a view, the error is only logged.
        View?.ShowMessageBox(ExceptionUtil.GetExceptionMessage(ex), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
    }
}
