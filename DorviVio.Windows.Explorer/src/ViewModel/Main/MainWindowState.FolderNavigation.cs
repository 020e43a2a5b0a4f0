using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using DorviVio.Desktop.ApiClient;
using DorviVio.Desktop.ApiClient.OpenApi;
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Preview;
using DorviVio.Windows.Preview.Common;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.LocalStore;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common.Wpf.Commands;
using GalsaRio.Log;
using GalsaRio.PostSharp;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using DataFormats = System.Windows.Forms.DataFormats;
using DataObject = System.Windows.Forms.DataObject;
using DragDropEffects = System.Windows.Forms.DragDropEffects;
using IDataObject = System.Windows.Forms.IDataObject;
using File = System.IO.File;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Path = System.IO.Path;
using StackPanel = System.Windows.Controls.StackPanel;
using Message = DorviVio.Desktop.ApiClient.OpenApi.Message;
using IDropTarget = GongSolutions.Wpf.DragDrop.IDropTarget;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState
    {
        #region Command Implementations

        /// <summary>
        /// Fire-and-forget overload for the command binding. The returned task is not awaited, so
        /// exceptions from the load do not reach the caller.
        /// </summary>
        [Log(Level = LogLevel.Information, Source = (int)LoggingSource.UI)]
        private void SelectedFolderChangedExecute(object oSelectedItem)
        {
            SelectedFolderChangedExecute(oSelectedItem, null, false, false);
        }

        /// <summary>
        /// Loads the chosen folder, then refreshes state that depends on it. Items that are not a
        /// StorageItem are ignored. The pending check-in, notification and permission steps read
        /// CurrentFolder, so they must run after it is assigned.
        /// </summary>
        [Log(Level = LogLevel.Information, Source = (int)LoggingSource.UI)]
        private async Task SelectedFolderChangedExecute(object oSelectedItem, List<StorageItem> selectItems, bool forceRefresh = false, bool waitForPrevious = false, bool IsLoadFromBackend = false)
        {
            // Cancels outstanding cache refreshes first, so a refresh for the previous folder
            // cannot finish after the new one loads.
            CancelCacheRefresh();
            if (oSelectedItem as StorageItem != null)
            {
                if (oSelectedItem is AssociationFolderItem associationFolder)
                {
                    // An association folder decides for itself whether to load from the backend,
                    // overriding the argument passed in.
                    IsLoadFromBackend = associationFolder.IsLoadFromBackend;
                }
                await NavigateToFolder(oSelectedItem as StorageItem, forceRefresh, waitForPrevious, IsLoadFromBackend, selectItems);
                IsAnyInPendingCheckIn();
                CheckShowPermissionNotification();
                UpdatePolicyRelatedProperties(CurrentFolder.Root, CurrentFolder);
                LogMessage.Enqueue(new Desktop.ApiClient.OpenApi.Message()
                {
                    LogMessage = $"Selected path is {CurrentFolder.FullPath}",
                    IsAudit = false,
                    ObjectFolder = CurrentFolder.Title,
                    ObjectLocation = CurrentFolder.FullPath
                });
            }
        }

        /// <summary>
        /// User action lines (OpenApi messages) queued for the activity log.
        /// </summary>
        private readonly ConcurrentQueue<Message> LogMessage = new ConcurrentQueue<Message>();

        /// <summary>
        /// The last storage folder load; a navigation that must wait for the previous one awaits it.
        /// </summary>
        private Task<bool> folderLoadTask = Task.FromResult(true);

        /// <summary>
        /// Opens a folder: the item itself when it is a folder, else its parent folder. The view mode
        /// follows the folder; its content is then loaded by mode: the shared areas through
        /// LoadSharedContent, the history through LoadHistoryContent, the watches through
        /// LoadWatchesContent, the favourites through LoadFavouritesContent, the checked-out files
        /// through LoadCheckedOutContent, a drive or recycle bin folder
        /// through LoadFolderContent (from the files cache unless a refresh or a backend load is asked
        /// for). Each load has a cancellation source that CancelCacheRefresh cancels. The folder
        /// becomes CurrentFolder before its content loads (the setter empties the list of the one
        /// before), and selectItems are selected again in the loaded list. The opened folder is
        /// pushed to the navigation history.
        /// </summary>
        private async Task<FolderItem> NavigateToFolder(StorageItem storageItem, bool forceRefresh = false, bool waitForPrevious = false, bool IsLoadFromBackend = false, List<StorageItem> selectItems = null)
        {
            var folderItem = storageItem as FolderItem ?? storageItem?.Parent;
            if (folderItem == null)
            {
                return CurrentFolder;
            }

            if (waitForPrevious)
            {
                await folderLoadTask;
            }

            CurrentFolder = folderItem;
            // A synced folder's files on disk keep their rows' size and dates up to date
            // (FileSystemMonitor_FileChangesFiltered); any other folder ends the watch.
            fileSystemMonitor?.Watch(folderItem.IsSynced ? Path.Combine(RootPath, folderItem.RelativePath) : null);
            SetViewMode(folderItem);
            var cancelSource = new System.Threading.CancellationTokenSource();
            cancelTokenSources.Add(cancelSource);
            IsLoadingFiles = true;
            try
            {
                switch (ViewMode)
                {
                    case ViewMode.Shared:
                    case ViewMode.SharedIn:
                    case ViewMode.SharedOut:
                    case ViewMode.ManagedFolders:
                    case ViewMode.FileRequest:
                    case ViewMode.ShareApprovalPending:
                        await _loadContentHelper.LoadSharedContent(folderItem);
                        break;
                    case ViewMode.History:
                        await _loadContentHelper.LoadHistoryContent(folderItem);
                        break;
                    case ViewMode.Watches:
                        await _loadContentHelper.LoadWatchesContent(folderItem);
                        break;
                    case ViewMode.Favourite:
                        await _loadContentHelper.LoadFavouritesContent(folderItem);
                        break;
                    case ViewMode.CheckedOut:
                        await _loadContentHelper.LoadCheckedOutContent(folderItem);
                        break;
                    case ViewMode.Storage:
                    case ViewMode.RecycleBin:
                        folderLoadTask = _loadContentHelper.LoadFolderContent(folderItem, selectItems, cancelSource.Token, IsLoadFromBackend || forceRefresh);
                        await folderLoadTask;
                        break;
                }

                _loadContentHelper.AddHistoryItem(folderItem);
            }
            finally
            {
                IsLoadingFiles = false;
            }

            return folderItem;
        }

        /// <summary>
        /// Whether any file of the current folder is checked out by this user and so waits for a
        /// check-in.
        /// </summary>
        private bool IsAnyInPendingCheckIn()
        {
            return CurrentFolder?.Files != null && System.Linq.Enumerable.Any(CurrentFolder.Files, f => f.IsCheckedOutByMe);
        }

        /// <summary>
        /// Cancels every pending source once, then empties the list so the same sources are never
        /// cancelled twice.
        /// </summary>
        private void CancelCacheRefresh()
        {
            if (cancelTokenSources.Count > 0)
            {
                cancelTokenSources.ForEach(s => s.Cancel());
                cancelTokenSources.Clear();
            }
        }

        /// <summary>
        /// Sets ViewMode from the folder and its root. Storage is set first for Storage and
        /// SharedStorage roots, then the chain below may override it; if nothing matches, ViewMode
        /// keeps its previous value.
        /// </summary>
        private void SetViewMode(FolderItem folderItem)
        {
            var rootItem = folderItem.Root;
            if (rootItem.Type == RootItemType.Storage || rootItem.Type == RootItemType.SharedStorage)
            {
                ViewMode = ViewMode.Storage;
            }

            // Order matters: the recycle bin and root-level checks come before the FolderType
            // checks, so a RecycleBinRootItem or a QuickAccess or Shared root wins over
            // any folder type it also carries.
            if (folderItem is RecycleBinRootItem)
            {
                ViewMode = ViewMode.RecycleBin;
            }
            else if (folderItem is RootItem && rootItem.Type == RootItemType.QuickAccess)
            {
                ViewMode = ViewMode.QuickAccess;
            }
            else if (folderItem is RootItem && rootItem.Type == RootItemType.Shared)
            {
                ViewMode = ViewMode.Shared;
            }
            else if (folderItem.FolderType == FolderItemType.ManagedFolders)
            {
                ViewMode = ViewMode.ManagedFolders;
            }
            else if (folderItem.FolderType == FolderItemType.Favourites)
            {
                ViewMode = ViewMode.Favourite;
            }
            else if (folderItem.FolderType == FolderItemType.History)
            {
                ViewMode = ViewMode.History;
            }
            else if (folderItem.FolderType == FolderItemType.Watches)
            {
                ViewMode = ViewMode.Watches;
            }
            else if (folderItem.FolderType == FolderItemType.CheckedOut)
            {
                ViewMode = ViewMode.CheckedOut;
            }
            else if (rootItem.Type == RootItemType.Shared && ((folderItem as SharedFolderItem)?.Type == SharedFolderItemType.SharedIn || (folderItem.Parent as SharedFolderItem)?.Type == SharedFolderItemType.SharedIn))
            {
                ViewMode = ViewMode.SharedIn;
            }
            else if (rootItem.Type == RootItemType.Shared && ((folderItem as SharedFolderItem)?.Type == SharedFolderItemType.SharedOut || (folderItem.Parent as SharedFolderItem)?.Type == SharedFolderItemType.SharedOut))
            {
                ViewMode = ViewMode.SharedOut;
            }
            else if (rootItem.Type == RootItemType.Shared && ((folderItem as SharedFolderItem)?.Type == SharedFolderItemType.FileRequest || (folderItem.Parent as SharedFolderItem)?.Type == SharedFolderItemType.FileRequest))
            {
                ViewMode = ViewMode.FileRequest;
            }
            else if (rootItem.Type == RootItemType.Shared && ((folderItem as SharedFolderItem)?.Type == SharedFolderItemType.ManagedFolders || (folderItem.Parent as SharedFolderItem)?.Type == SharedFolderItemType.ManagedFolders))
            {
                ViewMode = ViewMode.ManagedFolders;
            }
            else if (rootItem.Type == RootItemType.Shared && ((folderItem as SharedFolderItem)?.Type == SharedFolderItemType.ShareApprovalPending || (folderItem.Parent as SharedFolderItem)?.Type == SharedFolderItemType.ShareApprovalPending))
            {
                ViewMode = ViewMode.ShareApprovalPending;
            }
        }

        /// <summary>
        /// The view-only banner shows only on a SharedStorage root with Viewer access whose root has
        /// the notification enabled; in every other case it is cleared.
        /// </summary>
        private void CheckShowPermissionNotification()
        {
            var rootItem = CurrentFolder.Root;
            if (rootItem != null
                && rootItem.Type == RootItemType.SharedStorage
                && rootItem.StorageInfo?.Access == StorageAccess.Viewer
                && rootItem.ShowPermissionNotification)
            {
                ShowViewOnlyPermissionNotification = true;
            }
            else
            {
                ShowViewOnlyPermissionNotification = false;
            }
        }

        /// <summary>
        /// Derives the rights flags for the current root. Read, write and delete need both the
        /// storage right and either a connection or synced items. Write is also off on the current
        /// backup drive. A missing StorageInfo turns every right off.
        /// </summary>
        private void UpdatePolicyRelatedProperties(RootItem rootItem, FolderItem folderItem = null)
        {
            IsHasReadAccess = (rootItem.StorageInfo?.IsCanRead ?? false) && (IsOnline || rootItem.HasSyncedItems);
            IsHasWriteAccess = (rootItem.StorageInfo?.IsCanWrite ?? false) && (IsOnline || rootItem.HasSyncedItems) && !IsCurrentBackupDrive;
            IsHasDeleteAccess = (rootItem.StorageInfo?.IsCanDelete ?? false) && (IsOnline || rootItem.HasSyncedItems);
            // Versions are offered with write access or on a user backup. Inside a checked-out
            // folder they are always offered, whatever the rights.
            IsVersionsSupported = ((rootItem.StorageInfo?.IsVersionsSupported ?? false) && (IsHasWriteAccess || (rootItem.StorageInfo?.IsUserBackup ?? false)))
                || (folderItem?.IsCheckedOutFolder ?? false);
            // Check-out follows write access, except inside a checked-out folder, where it is
            // always allowed.
            IsCheckOutSupported = ((rootItem.StorageInfo?.IsCheckOutSupported ?? false) && IsHasWriteAccess) || (folderItem?.IsCheckedOutFolder ?? false);
            IsShareExternalSupported = rootItem.StorageInfo?.PolicySettings?.ExternalSharing == true;
            IsShareInternalSupported = rootItem.StorageInfo?.PolicySettings?.InternalSharing == true;
            // Shared roots allow folder sharing regardless of policy; other roots need ShareFolder
            // set to true in the policy.
            IsShareFolderSupported = rootItem.Type == RootItemType.Shared || rootItem.StorageInfo?.PolicySettings?.ShareFolder == true;
            // Servers passing this version check supply their own download flag. Otherwise
            // downloading falls back to read access, so IsHasReadAccess must be set before this
            // point.
            if (SoapManager.Instance.IsVersion_10_1_0_3498())
            {
                IsAllowDownload = rootItem.StorageInfo?.IsAllowDownload ?? false;
                return;
            }

            IsAllowDownload = IsHasReadAccess;
        }

        #endregion 
        #region Helper Functions

        /// <summary>
        /// Forces a reload of the current folder and waits for any load already running.
        /// </summary>
        [Log(Level = LogLevel.Error, Source = (int)LoggingSource.UI)]
        private async Task RefreshSharedFiles()
        {
            await NavigateToFolder(CurrentFolder, true, true);
        }

        [Log(Level = LogLevel.Information, Source = (int)LoggingSource.UI)]
        private void SelectedFileChanged(object oSelectedItem)
        {
            SelectedFile = oSelectedItem as StorageItem;
        }
        #endregion
    }
}
