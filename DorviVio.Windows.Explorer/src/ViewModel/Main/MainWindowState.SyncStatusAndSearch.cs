/*
 * Keeps the explorer view in step with sync notifications and switches the file list into and out
 * of storage search. The overlay, folder-sync and file-sync handlers each find the affected items
 * in the breadcrumbs tree, the folders tree or the displayed file list. They then queue
 * overlay-icon refreshes on the WPF dispatcher. Folder and file sync both end in
 * FileOrFolderWasSynced, which may also ask for an auto-refresh of the current folder. The search
 * methods share CurrentFolder, FilesList and the search-mode flags with the rest of the partial
 * class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Desktop.Core;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Messages;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Extensibility;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.ViewModel.Main;

public partial class MainWindowState : IWaitableFilesViewModel
{
    /// <summary>
    /// Depth-first search by RelativePath: for each folder it checks the files, then the direct
    /// subfolders, then recurses into those subfolders before moving to the next sibling. It
    /// returns null for an empty list or no match, and SingleOrDefault throws if one collection
    /// holds two items with the same path.
    /// </summary>
    private StorageItem FindStorageItem(List<FolderItem> folders, StorageItem storageItem)
    {
        StorageItem ret = null;
        foreach (FolderItem folderItem in folders)
        {
            ret = folderItem.Files.SingleOrDefault(f => f.RelativePath.Equals(storageItem.RelativePath));
            if (ret != null)
            {
                break;
            }

            ret = folderItem.Folders.SingleOrDefault(f => f.RelativePath.Equals(storageItem.RelativePath));
            if (ret != null)
            {
                break;
            }

            ret = FindStorageItem(folderItem.Folders.ToList(), storageItem);
            if (ret != null)
            {
                break;
            }
        }

        return ret;
    }

    private void UpdateOverlayMessageHandler(UpdateOverlayMessage message)
    {
        try
        {
            Logger.Debug("message: CurrentFolder - {0}", CurrentFolder);
            Logger.Debug("message: StorageItem - {0}", message?.StorageItem);
            Logger.Debug("message: StorageItem.Parent - {0}", message?.StorageItem?.Parent);
            if (message?.StorageItem != null)
            {
                List<StorageItem> itemsToRefresh = new List<StorageItem>();
                // The ancestor chain is built only when a folder is open and the item has a
                // parent. Otherwise only the root overlay below can be refreshed.
                if (CurrentFolder != null && message.StorageItem.Parent != null)
                {
                    Logger.Debug("CurrentFolder.RelativePath - {0}", CurrentFolder.RelativePath);
                    Logger.Debug("message.StorageItem.Parent.RelativePath - {0}", message.StorageItem.Parent.RelativePath);
                    
                    List<StorageItem> storageItemsChain = new List<StorageItem>();
                    // Climbs Parent links and inserts each item at the front, so the chain runs
                    // root-first: item C under B under A gives [A, B, C].
                    for (StorageItem storageItem = message.StorageItem; storageItem != null; storageItem = storageItem.Parent)
                    {
                        storageItemsChain.Insert(0, storageItem);
                    }

                    // When the item itself is in the displayed list, the chain objects are
                    // refreshed directly. Otherwise the matching displayed objects are found by
                    // title below.
                    if (FilesList.Contains(message.StorageItem))
                    {
                        itemsToRefresh.AddRange(storageItemsChain);
                    }
                    else
                    {
                        // Each chain title is looked up among the children of the previous match,
                        // starting from Breadcrumbs, and compared case-insensitively. A missing
                        // title or a non-folder match sets folderItem to null and ends the walk.
                        // For titles [A, B, C] where A matches and B does not, only A is added.
                        List<string> parts =
                            storageItemsChain.ConvertAll(p => p.Title);
                        FolderItem folderItem = Breadcrumbs;
                        for (int i = 0; i < parts.Count && folderItem != null; i++)
                        {
                            // Folders are searched before files, so a folder wins when a folder
                            // and a file share a title.
                            StorageItem storageItem = folderItem.Folders.SingleOrDefault(f => f.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                            if (storageItem == null)
                            {
                                storageItem = folderItem.Files.SingleOrDefault(f => f.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                            }

                            if (storageItem != null)
                            {
                                itemsToRefresh.Add(storageItem);
                            }

                            folderItem = storageItem as FolderItem;
                        }
                    }
                }

                // refresh root overlay
                string rootTitle = message.StorageItem?.Root?.Title;
                // The root is matched by exact title and added even when the chain is empty. The
                // Contains check keeps it from being refreshed twice.
                RootItem rootItem = FoldersTree.FirstOrDefault(r => r.Title == rootTitle);
                if (rootItem != null && !itemsToRefresh.Contains(rootItem))
                {
                    itemsToRefresh.Add(rootItem);
                }

                Logger.Debug(" ++ itemsToRefresh.Count: {0}", itemsToRefresh.Count);
                if (itemsToRefresh.Count > 0)
                {
                    // The refresh runs on the UI thread and is not awaited, so the handler returns
                    // first. With no Application or Dispatcher, nothing is refreshed.
                    Application.Current?.Dispatcher?.InvokeAsync(() =>
                    {
                        foreach (var item in itemsToRefresh)
                        {
                            Logger.Debug(" +++ item: {0}", item);
                            item.UpdateOverlayIcon(false);
                        }
                    });
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "UpdateOverlayMessage Error");
        }
    }
    
    private void FolderSyncingMessageHandler(FolderSyncingMessage message)
    {
        try
        {
            string folderUrl = message?.Folder?.FileUrl;
            // Both a folder URL and a storage id must be present, or the message is ignored.
            int? storageId = message?.Folder?.Root?.StorageInfo?.Id;
            if (folderUrl != null && storageId != null)
            {
                // A positive id selects the Storage or SharedStorage root with that id. Zero or a
                // negative id falls back to URL matching: an exact URL, the root URL equal to
                // folderUrl plus its separator, or folderUrl starting with the root URL. For
                // example, a folderUrl of "x" matches a root URL of "x/". More than one match
                // makes SingleOrDefault throw, which is caught below.
                RootItem rootItem = storageId > 0
                    ? FoldersTree.SingleOrDefault(f =>
                        (f.Type == RootItemType.Storage || f.Type == RootItemType.SharedStorage) &&
                        f.StorageInfo?.Id == storageId)
                    : FoldersTree.SingleOrDefault(f =>
                        (f.Type == RootItemType.Storage || f.Type == RootItemType.SharedStorage) &&
                        (f.StorageInfo != null && (f.StorageInfo.Url == folderUrl ||
                         f.StorageInfo.Url ==
                         $"{folderUrl}{f.StorageInfo.PathSeparator}" ||
                         folderUrl.StartsWith(f.StorageInfo.Url))));

                if (rootItem != null)
                {
                    // A folder URL no longer than the root URL, such as "x" against "x/", is
                    // treated as the root itself, and the root overlay is refreshed on the thread
                    // pool after half a second. Longer URLs are handled as subfolders, asking for
                    // a current-folder refresh only when syncing has ended.
                    if (folderUrl.Length <= rootItem.StorageInfo.Url.Length)
                    {
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            await rootItem.UpdateOverlayIcon(true, false);
                        });
                    }
                    else
                    {
                        FileOrFolderWasSynced(message.Folder.RelativePath, false, false,
                            message.SyncingStatus == SyncingStatus.End);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Failures are both broadcast as ProcessExceptionMessage and logged.
            string errorMessage = "Error in DorviVio.Windows.Explorer.ViewModel.Main.MainWindowState.FolderSyncingMessageHandler";
            Messenger.Default.Send(new GalsaRio.Common.Messages.ProcessExceptionMessage { Source = this, Exception = e });
            GalsaRio.Log.Logger.Error(e, errorMessage);
        }
    }
    
    private void FileSyncingMessageHandler(FileSyncingMessage message)
    {
        try
        {
            // Forwards the delete and rename flags but never asks for a refresh when the path is
            // the current folder itself.
            if (CurrentFolder != null && message?.File != null)
            {
                FileOrFolderWasSynced(message.File.RelativePath, message.IsDelete, message.IsRename, false);
            }
        }
        catch (Exception e)
        {
            string errorMessage = "Error in DorviVio.Windows.Explorer.ViewModel.Main.MainWindowState.FileSyncingMessageHandler";
            Messenger.Default.Send(new GalsaRio.Common.Messages.ProcessExceptionMessage { Source = this, Exception = e });
            GalsaRio.Log.Logger.Error(e, errorMessage);
        }
    }

    private void FileOrFolderWasSynced(string relativePath, bool isDelete, bool isRename, bool refreshIfCurrentFolder)
    {
        try
        {
            if (CurrentFolder != null && !string.IsNullOrEmpty(relativePath))
            {
                string currentRelativePath = CurrentFolder.RelativePath;
                bool isChanged = false;
                StorageItem storageItem = null;
                // Direct-child test: the path must start with the current path plus a backslash
                // and contain no further backslash. With current "A\B", "A\B\f.txt" passes with
                // fileName "f.txt", while "A\B\C\f.txt" fails.
                if (relativePath.StartsWith($"{currentRelativePath}\\") &&
                    relativePath.IndexOf("\\", currentRelativePath.Length + 1, StringComparison.Ordinal) == -1)
                {
                    string fileName = relativePath.Substring(currentRelativePath.Length + 1);
                    // The title comparison here is exact and case-sensitive, unlike the breadcrumb
                    // walk below.
                    storageItem = FilesList.SingleOrDefault(f => f.Title.Equals(fileName));
                    // A change counts only in a storage folder view outside search mode, and only
                    // when the item is new to the list, deleted or renamed. An update to an item
                    // already listed does not count.
                    isChanged = IsInsideFolder && IsStorageMode && !IsStorageSearchMode &&
                                (storageItem == null || isDelete || isRename);
                }
                else if (relativePath.Equals(currentRelativePath, StringComparison.InvariantCultureIgnoreCase) && refreshIfCurrentFolder)
                {
                    // Reached when the path is the current folder, compared case-insensitively,
                    // and the caller asked for that case to refresh.
                    isChanged = IsInsideFolder && IsStorageMode && !IsStorageSearchMode;
                }

                // refresh folder icon
                List<StorageItem> itemsToRefresh = new List<StorageItem>();
                // Walks the breadcrumbs one path segment at a time, in the same way as the overlay
                // handler. For example, "A\B\f.txt" gives ["A", "B", "f.txt"].
                string[] parts = relativePath.Split('\\');
                FolderItem folderItem = Breadcrumbs;
                for (int i = 0; i < parts.Length && folderItem != null; i++)
                {
                    StorageItem si = folderItem.Folders.SingleOrDefault(f => f.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                    if (si == null)
                    {
                        si = folderItem.Files.SingleOrDefault(f => f.Title.Equals(parts[i], StringComparison.InvariantCultureIgnoreCase));
                    }

                    if (si != null)
                    {
                        itemsToRefresh.Add(si);
                    }

                    folderItem = si as FolderItem;
                }

                // Adds the listed direct child if the breadcrumb walk did not already reach that
                // same object.
                if (storageItem != null && itemsToRefresh.IndexOf(storageItem) == -1)
                {
                    itemsToRefresh.Add(storageItem);
                }
                    
                if (itemsToRefresh.Count > 0)
                {
                    Application.Current?.Dispatcher?.InvokeAsync(() =>
                    {
                        foreach (var item in itemsToRefresh)
                        {
                            item.UpdateOverlayIcon(false);
                        }
                    });
                }

                if (isChanged)
                {
                    // The auto-refresh check runs after the overlay refresh is queued, not after
                    // it finishes.
                    CheckAutoRefreshFolder();
                }
            }
        }
        catch (Exception e)
        {
            string errorMessage = "Error in DorviVio.Windows.Explorer.ViewModel.Main.MainWindowState.FileOrFolderWasSynced";
            Messenger.Default.Send(new GalsaRio.Common.Messages.ProcessExceptionMessage { Source = this, Exception = e });
            GalsaRio.Log.Logger.Error(e, errorMessage);
        }
    }

    /// <summary>
    /// Any cache refresh is cancelled first. A history result is not a string, so SearchText
    /// becomes null, and the view moves to the result's folder before its stored search is loaded.
    /// </summary>
    public void SearchInStorage(object parameter)
    {
        // Start search
        CancelCacheRefresh();
        SearchText = parameter as string;
        if (parameter is HistorySearchResultItem results)
        {
            CurrentFolder = results.FolderItem;
            _loadContentHelper.LoadSearchContent(results);
        }
        else
        {
            _loadContentHelper.LoadSearchContent(CurrentFolder, SearchText, null);
        }
    }
    
    public void CancelSearchInStorage(object parameter)
    {
        // Cancel search
        IsLoadingFiles = true;
        // The sort mode is captured before the list is rebuilt, and the finally block restores it
        // and clears IsLoadingFiles even if the rebuild throws.
        FilesSortModeType filesSortMode = FilesSortMode.Type;
        try
        {
            if (CurrentFolder != null)
            {
                List<StorageItem> files = new List<StorageItem>(CurrentFolder.Folders);
                // A recycle-bin entry is dropped only when it is the first folder.
                if (files.Count > 0 && files[0] is RecycleBinRootItem)
                {
                    files.RemoveAt(0);
                }

                files.AddRange(CurrentFolder.Files);

                // The list is rebuilt as folders followed by files, and the status-bar totals use
                // that combined count.
                FilesList = new ObservableCollection<StorageItem>(files);
                ResetStatusBarTotals(files.Count);
            }

            // Search mode is cleared before the breadcrumb change is executed.
            ClearSearchMode();
            BreadcrumbsCurrentItem.IsFolderSelected = false;
            BreadcrumbsCurrentItemChangedExecute();
        }
        finally
        {
            ChangeFilesSortMode(filesSortMode);
            IsLoadingFiles = false;
        }
    }
}
