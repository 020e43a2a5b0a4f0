/*
 * Reacts to finished file-activity tasks by keeping the task queue and taskbar progress in step,
 * then, for completed actions that can change what is shown, deciding whether the current folder
 * needs a refresh, filling in missing intermediate folders and updating overlay icons up the
 * folder chain. Refresh requests all go through CheckAutoRefreshFolder, which points the shared
 * folderAutoRefresh object at the current folder before asking it to run, and its AutoRefresh
 * handler re-selects the current folder while keeping the selected files. Most tree and list edits
 * are queued onto the application dispatcher rather than made inline. Helpers graft moved folders
 * and restored recycle-bin folders into the folder tree.
 */
using DorviVio.Desktop.UI.Core;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Messages;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState
    {
        /// <summary>
        /// Handles a task finish
        /// </summary>
        /// <param name="task">Task</param>
        private void FileActivityHandler_TaskFinished(FileActivityTask task)
        {
            #region assumptions

            // Because this is true, each later "checkIfAddRefresh |= routineIncludeBytes" simply
            // sets the refresh flag.
            const bool routineIncludeBytes = true;  //files - true

            #endregion
            try
            {
                Logger.Info("task: {0}", task);

                // A backup task can reach this handler while its item still reports Processing;
                // such items go through TaskQueueAddItem here so that the queue check below finds
                // them.
                if (task.Item.Status == FileActivityStatus.Processing &&
                    (task is DorviVio.Windows.Sync.Tasks.Backup.BackupTask || task is DorviVio.Windows.Sync.Tasks.Backup.BackupFinishTask))
                {
                    TaskQueueAddItem(task.Item);
                }

                // Only items tracked in TasksQueue affect queue and taskbar state; untracked items
                // skip straight to the folder update.
                if (TasksQueue.Contains(task.Item))
                {
                    var item = task.Item;

                    // Removal is deferred by ProgressBarMaxDelayWait on a fire-and-forget task,
                    // and the item is captured first; exceptions inside that task do not reach the
                    // catch block below.
                    if (item.Status != FileActivityStatus.Processing)
                    {
                        //wait to catch a success toast message after hiding progress bar in UI
                        _ = Task.Run(async () =>
                        {
                            await Task.Delay(ProgressBarMaxDelayWait);

                            TasksQueue.Remove(item);

                            // The refresh runs only once no other queued item is still processing,
                            // and it is invoked synchronously on the dispatcher.
                            if (!TasksQueue.Any(t => t.Status == FileActivityStatus.Processing))
                            {
                                Application.Current?.Dispatcher?.Invoke(CheckAutoRefreshFolder);
                            }
                        });
                    }

                    // The taskbar is updated for every tracked item, including backup items that
                    // are still processing.
                    UpdateTaskbarItem(task.Item, FileActivityTaskChange.Finished);
                }

                #region update current folder

                // Listing and tree updates need a displayed folder, because its RelativePath is
                // compared against below.
                if (CurrentFolder != null)
                {
                    var action = task.Item.Action;
                    // Only completed items of these nine actions can change the listing; anything
                    // else leaves the view untouched.
                    if (task.Item.IsCompleted &&
                        (action == FileActivityAction.CreateFolder
                        || action == FileActivityAction.Upload || action == FileActivityAction.Copy || action == FileActivityAction.Move ||
                        action == FileActivityAction.Download || action == FileActivityAction.Zip ||
                        action == FileActivityAction.Delete || action == FileActivityAction.Preview || action == FileActivityAction.AddFavouriteItems)
                        )
                    {
                        #region Item progress

                        var checkIfAddRefresh = false;
                        #endregion

                        var item = task.Item.StorageItem;

                        // Multiple files Copy, Move
                        var items = new List<StorageItem>();
                        // A copy or move of several files carries them in Files, so every one of
                        // them is checked, not only the task's own StorageItem.
                        if ((action == FileActivityAction.Copy || action == FileActivityAction.Move) && task.Item is CopyMoveFileActivityItem)
                        {
                            var copyMoveItem = task.Item as CopyMoveFileActivityItem;
                            if (copyMoveItem.Files != null)
                                items.AddRange(copyMoveItem.Files);
                            // For a move, each moved folder is removed from the folder tree and
                            // re-added under the parent of the task's own storage item.
                            if (copyMoveItem.IsMove)
                            {
                                var _oldParent = item.Parent;
                                foreach (var _dir in items.FindAll(s => s is FolderItem).Cast<FolderItem>())
                                {
                                    RemoveFolderItemFromFoldersTree(_dir);
                                    if (_oldParent != null)
                                        AddFolderItemToFoldersTree(_oldParent, _dir);
                                }
                            }
                        }

                        // The task's own storage item is checked last, after any copied or moved
                        // files.
                        if (item != null)
                            items.Add(item);

                        foreach (var storageItem in items)
                        {
                            StorageItem foundedItem = null;
                            // Outside search mode, an item belongs to the shown folder when its
                            // parent has the same RelativePath (for example, parent "Docs" while
                            // showing "Docs"); when showing the recycle bin root, any item with a
                            // parent counts.
                            var isSameFolder = !IsStorageSearchMode && storageItem.Parent != null && ((storageItem.Parent as StorageItem).RelativePath == (CurrentFolder as StorageItem).RelativePath || CurrentFolder is RecycleBinRootItem);
                            if (isSameFolder)
                            {
                                // SingleOrDefault throws if two entries match the title
                                // case-insensitively; the outer catch then reports it as a
                                // ProcessExceptionMessage.
                                foundedItem = FilesList.SingleOrDefault(f => f.Title.Equals(storageItem.Title, StringComparison.InvariantCultureIgnoreCase));
                            }
                            else if (IsStorageSearchMode)
                            {
                                // Search results can share a title across folders, so the relative
                                // path must match too.
                                foundedItem = FilesList.SingleOrDefault(f => f.Title.Equals(storageItem.Title, StringComparison.InvariantCultureIgnoreCase) && f.RelativePath == storageItem.RelativePath);
                            }
                            else if (action == FileActivityAction.CreateFolder || (storageItem.Parent != null && (storageItem.Parent as StorageItem).RelativePath.StartsWith((CurrentFolder as StorageItem).RelativePath + @"\")))
                            {
                                #region Ensure folders exitstence

                                // For an item below the shown folder (the trailing backslash keeps
                                // "A" from matching "AB"), the walk climbs from its parent. For
                                // example, with "A" shown and the parent "A\B\C", it queues C
                                // under B and then B under A if they are missing, and stops at A.
                                var _storageItem = storageItem;
                                var parent = storageItem.Parent;
                                while (parent != null && (parent as StorageItem).RelativePath != (CurrentFolder as StorageItem).RelativePath)
                                {
                                    _storageItem = parent;
                                    parent = parent.Parent;
                                    if (parent != null && _storageItem is FolderItem
                                        && parent.Folders.SingleOrDefault(f => (f as StorageItem).Title.Equals(_storageItem.Title, StringComparison.InvariantCultureIgnoreCase)) == null)
                                    {
                                        // The add runs later through BeginInvoke, so the check
                                        // above can miss other pending adds; the callee checks
                                        // again before adding.
                                        Application.Current?.Dispatcher?.BeginInvoke(
                                            new Action<FolderItem, FolderItem>(FileAcitvityHandler_TaskFinished_AddChildFolder),
                                            new object[] { parent, _storageItem });
                                    }
                                }
                                #endregion
                            }

                            if (isSameFolder)
                            {
                                // In the shown folder, an unknown item or a create, move or upload
                                // only requests a refresh and skips the overlay updates below.
                                if (foundedItem == null || action == FileActivityAction.CreateFolder || action == FileActivityAction.Move || action == FileActivityAction.Upload)
                                {
                                    checkIfAddRefresh |= routineIncludeBytes;
                                    continue;
                                }
                            }

                            if (foundedItem != null)
                            {
                                #region Update FilesList

                                // A found item requests a refresh unless it came from a download
                                // or zip, or search mode is on; in those cases only a
                                // just-downloaded item has its flag cleared and its overlay icon
                                // redrawn.
                                if (task.Item.Action != FileActivityAction.Download
                                    && task.Item.Action != FileActivityAction.Zip
                                    && !IsStorageSearchMode
                                    )
                                {
                                    checkIfAddRefresh |= routineIncludeBytes;
                                }
                                else if (storageItem.IsJustDownloaded)
                                {
                                    storageItem.IsJustDownloaded = false;
                                    System.Windows.Application.Current?.Dispatcher?.InvokeAsync(async () => await storageItem.UpdateOverlayIcon(false));
                                }

                                // The shown folder and each FolderItem ancestor get their overlay
                                // icons redrawn; the walk stops at the first parent that is not a
                                // FolderItem.
                                var folder = CurrentFolder as FolderItem;
                                while (folder != null)
                                {
                                    // The loop variable is shared across iterations and the lambda
                                    // runs later, so each callback captures its own copy.
                                    var _folder = folder;
                                    System.Windows.Application.Current?.Dispatcher?.InvokeAsync(async () => await _folder.UpdateOverlayIcon(false, false));
                                    folder = folder.Parent as FolderItem;
                                }
                                #endregion
                            }
                        }

                        #region Add refresh folder message
                        // However many items asked for it, at most one refresh check runs per
                        // finished task.
                        if (checkIfAddRefresh)
                        {
                            CheckAutoRefreshFolder();
                        }
                        #endregion
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Failures are reported through the messenger instead of being rethrown into the
                // file-activity handler.
                Messenger.Default.Send(new GalsaRio.Common.Messages.ProcessExceptionMessage { Source = this, Exception = e });
            }

        }

        #region handlers
        private void FolderAutoRefresh_AutoRefresh()
        {
            // While a selection change is already being processed, the auto-refresh does nothing.
            if (!isSelectedFilesChangedProcessing)
            {
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    // The current folder is selected again with its currently selected files, so
                    // the selection carries over the reload.
                    return SelectedFolderChangedExecute(CurrentFolder, FilesList?.Where(f => f.IsSelected).ToList());
                });
            }
        }

        private void CheckAutoRefreshFolder()
        {
            // The shared refresher is pointed at the shown folder on every call, and its missed
            // counter is incremented before it decides whether to run.
            folderAutoRefresh.RelativePath = (CurrentFolder as StorageItem).RelativePath;
            folderAutoRefresh.IncrementMissedCounter();
            folderAutoRefresh.CheckRunAutoRefresh();
        }

        /// <summary>
        /// Add child folder to parent childs and child view in the tree view
        /// </summary>
        /// <param name="parent">Parent folder</param>
        /// <param name="child">Child folder</param>
        private void FileAcitvityHandler_TaskFinished_AddChildFolder(FolderItem parent, FolderItem child)
        {
            #region ensure again
            // This runs later from the dispatcher queue, so parent and child are resolved and
            // checked again rather than trusted.
            var childItem = child;
            var folderItem = FindParentFolder(parent);
            // When FindParentFolder finds nothing and the parent is a root, the root itself serves
            // as the target.
            if (folderItem == null && parent is RootItem)
                folderItem = parent;
            if (folderItem != null && folderItem.Folders.SingleOrDefault(f => f.Title.Equals(childItem.Title, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
                // FileUrl is the parent's URL, then the separator, then the title; for example
                // "root/A", "/" and "B" give "root/A/B". string.Concat treats a null separator as
                // empty.
                var folder = new FolderItem(childItem.Title)
                {
                    FileUrl = string.Concat(folderItem.FileUrl, folderItem.Root.StorageInfo?.PathSeparator, childItem.Title),
                    Parent = folderItem,
                    IsSynced = true,
                    IsShareFolderSupported = IsShareFolderSupported
                };

                folderItem.Folders.Add(folder);
                // The new folder is also listed only when its parent is the shown folder and no
                // entry with that title exists yet.
                if (folderItem.RelativePath == (CurrentFolder as StorageItem).RelativePath && FilesList.SingleOrDefault(f => f.Title.Equals(folder.Title, StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    FilesList.Add(folder);
                }
                // The overlay update is started but not awaited.
                _ = folder.UpdateOverlayIcon(true, false);

            }
            #endregion
        }


        #endregion

        #region helpers

        /// <summary>
        ///  Adds a local cloned tree-view item to the client's foldersTree watching on specified type.
        /// </summary>
        /// <param name="destFolder"> folder that folderItem will be appended in this folder destination</param>
        /// <param name="folderItem">Cloned object to be appended as a child item to the foldersTree local list</param>
        private void AddFolderItemToFoldersTree(FolderItem destFolder, FolderItem folderItem)
        {
            // Collects the ancestors root first; for example, C under B under root R gives [R, B,
            // C].
            var treeItems = new List<FolderItem>();
            var parent = destFolder;
            while (parent != null)
            {
                treeItems.Insert(0, parent);
                parent = parent.Parent;
            }

            if (treeItems.Count > 0 && treeItems[0] is RootItem)
            {
                var rootItem = treeItems[0] as RootItem;
                // The matching root in FoldersTree is found by Type and Title, and the walk then
                // descends by exact, case-sensitive titles; any missing step leaves _folderItem
                // null and nothing is added.
                FolderItem _folderItem = FoldersTree.SingleOrDefault(r => r.Type == rootItem.Type && r.Title == rootItem.Title);
                for (int i = 1; i < treeItems.Count && _folderItem != null; i++)
                {
                    _folderItem = _folderItem.Folders.SingleOrDefault(f => f.Title == treeItems[i].Title);
                }

                if (_folderItem != null)
                {
                    Application.Current?.Dispatcher
                    ?.InvokeAsync(
                    delegate
                    {
                        // The parent is reassigned and the folder attached on the dispatcher, so
                        // the tree collection changes there.
                        folderItem.Parent = _folderItem;
                        _folderItem.Folders.Add(folderItem);
                    });
                }
            }
        }

        /// <summary>
        /// Adds a local cloned restoring tree-view item to the client's foldersTree.
        /// </summary>
        /// <param name="recycleBinItem">restoring the original deleted(moved/renamed) item</param>
        public void AddRestoredItemToFoldersTree(RecycleBinItem recycleBinItem)
        {
            var rootItem = recycleBinItem.Root;

            // The original path is split on each separator character; every segment except the
            // last is walked as a folder from the root, and the restored name comes from Title
            // instead. For example, "A/B/C" walks A then B.
            var folders = recycleBinItem.OriginalPath.Split(rootItem.StorageInfo.PathSeparator.ToArray());
            var currentFolder = (FolderItem)rootItem;
            if (folders.Length > 1)
            {
                foreach (var folderName in folders.ToList().Take(folders.Length - 1))
                {
                    // If a segment is not found, currentFolder becomes null, and the walk stops.
                    currentFolder = currentFolder.Folders.SingleOrDefault(f => f.Title.Equals(folderName, StringComparison.InvariantCultureIgnoreCase));
                    if (currentFolder == null)
                        break;
                }
            }

            if (currentFolder != null)
            {
                var folderName = recycleBinItem.Title;
                var restored = currentFolder.Folders.SingleOrDefault(f => f.Title.Equals(folderName, StringComparison.InvariantCultureIgnoreCase));
                // A folder is created only if none with that title exists; all four timestamps
                // take the delete time because no other dates are available here.
                if (restored == null)
                {
                    restored = new FolderItem(folderName)
                    {
                        Parent = currentFolder,
                        Modified = recycleBinItem.DeleteTime,
                        Created = recycleBinItem.DeleteTime,
                        ServerModified = recycleBinItem.DeleteTime,
                        ServerCreated = recycleBinItem.DeleteTime,
                        FileUrl = string.Concat(currentFolder.FileUrl, rootItem.StorageInfo.PathSeparator, folderName),
                        IsShareFolderSupported = IsShareFolderSupported
                    };
                    currentFolder.Folders.Add(restored);
                }
            }
        }

        #endregion
    }
}
