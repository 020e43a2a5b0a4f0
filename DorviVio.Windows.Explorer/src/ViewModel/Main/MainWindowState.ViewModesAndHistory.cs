/*
 * Keeps the main window's file view in step with choices about display mode, sorting and
 * navigation history, and applies storage item updates that arrive as messages. A view-mode change
 * is forwarded to the shared, recycle bin, favourites, history and watches states, and the file
 * list selection is then written back. Sort changes either assign a new FilesSortMode or edit the
 * current one from a grid column path. History back, forward and click move the selected entry in
 * HistoryItems, rebuild that entry's folder path in FoldersTree, load it, and then call
 * UpdateHistoryItems. Storage item messages patch the in-memory item, update the files cache and
 * may reload the current folder on the UI dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common.Helpers;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        #region referesh callbacks

        /// <summary>
        /// The selection is read before the switch and written back in the finally block, so it is
        /// restored even when one of the forwarded commands throws.
        /// </summary>
        private void ChangeFilesViewMode(FilesViewMode mode)
        {
            var selectedItems = SelectedFiles;
            var selectedItem = SelectedFile;
            try
            {
                this.FilesViewMode = mode;
                // Each sub-state command is optional, and a null command is skipped by the ?.
                // operator.
                SharedFilesState.ChangeFilesViewModeCommand?.Execute(mode);
                RecycleBinState.ChangeFilesViewModeCommand?.Execute(mode);
                FavouritesState.ChangeFilesViewModeCommand?.Execute(mode);
                HistoryState.ChangeFilesViewModeCommand?.Execute(mode);
                WatchesState.ChangeFilesSortModeCommand?.Execute(mode);
            }
            finally
            {
                // Every item in FilesList is re-marked from the captured list: items found in
                // selectedItems become selected and all others are cleared.
                FilesList.ToList().ForEach( f => { 
                    f.IsSelected =selectedItems.Contains(f); 
                    });
                // The single selected file is kept only when it is a StorageItem that ended up
                // selected in the loop above; otherwise SelectedFile becomes null.
                SelectedFile = (selectedItem as StorageItem)?.IsSelected == true ? selectedItem : null;
            }
        }

        /// <summary>
        /// Accepts either a FilesSortModeType or a ListSortDirection and changes only that half,
        /// copying the other half from the current mode; any other value, including null, leaves
        /// the sort mode untouched. A new FilesSortMode is assigned rather than editing the
        /// existing one. For example, with ByName/Ascending, passing ListSortDirection.Descending
        /// gives ByName/Descending.
        /// </summary>
        private void ChangeFilesSortMode(object modeValue)
        {               
            if (modeValue is FilesSortModeType)
            {
                this.FilesSortMode = new FilesSortMode()
                {                        
                    Type = (FilesSortModeType)modeValue,
                    SortDirection = this.FilesSortMode.SortDirection
                };
            }
            else if (modeValue is ListSortDirection)
            {
                this.FilesSortMode = new FilesSortMode()
                {                        
                    Type = this.FilesSortMode.Type,
                    SortDirection = (ListSortDirection?)modeValue
                };
            }
        }

        /// <summary>
        /// Maps a grid column's sort member path to a sort type and edits the current FilesSortMode
        /// in place, unlike ChangeFilesSortMode, which assigns a new one. Matching is exact and
        /// case-sensitive, and an empty or unrecognised path keeps the previous type. For example,
        /// "Size" with Descending gives BySize/Descending, while "Owner" with Ascending only
        /// changes the direction.
        /// </summary>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!String.IsNullOrEmpty(sortMemberPath))
            {
                if ("Title".Equals(sortMemberPath))
                {
                    this.FilesSortMode.Type = FilesSortModeType.ByName;
                }
                else if ("Modified".Equals(sortMemberPath))
                {
                    this.FilesSortMode.Type = FilesSortModeType.ByModified;
                }
                else if ("FileType".Equals(sortMemberPath))
                {
                    this.FilesSortMode.Type = FilesSortModeType.ByType;
                }
                else if ("Size".Equals(sortMemberPath))
                {
                    this.FilesSortMode.Type = FilesSortModeType.BySize;
                }
                else if ("Tags".Equals(sortMemberPath))
                {
                    this.FilesSortMode.Type = FilesSortModeType.ByTags;
                }

            }
            // The direction is applied in every case, so a null direction clears it even when the
            // path was empty.
            this.FilesSortMode.SortDirection = sortDirection;
        } 
       
        #endregion referesh callbacks

        #region History and navigation methods
        /// <summary>
        /// Removes every entry up to and including the selected one from the front of HistoryItems,
        /// without emptying the list, and then opens whatever is now at index 0. Example: with [A,
        /// B, C, D] and B selected, A and B are removed and C is opened. With nothing selected,
        /// FindIndex returns -1, nothing is removed and index 0 is opened.
        /// </summary>
        public void HistoryBack(object parameter)
        {
            var selectedItemIndex = HistoryItems.ToList().FindIndex(h => h.IsSelected == true);
            for (int i = 0; i <= selectedItemIndex; i++)
            {
                // Removal stops when one entry remains, so going back from the last entry reopens
                // it.
                if (HistoryItems.Count > 1)
                {
                    HistoryItems.RemoveAt(0);
                }
            }
            selectedItemIndex = 0;
            // Guards against an empty list, where Count - 1 is -1 and no navigation happens.
            if (selectedItemIndex <= HistoryItems.Count - 1)
            {
                // Cleared first because GotoFolderFromHistory sets IsSelected again only when the
                // target folder is resolved.
                HistoryItems[selectedItemIndex].IsSelected = false;
                GotoFolderFromHistory(selectedItemIndex);
            }
            _loadContentHelper.UpdateHistoryItems();
        }

        /// <summary>
        /// Moves the selection one step toward index 0 without removing entries; when the selected
        /// entry is already at index 0, or none is selected, only UpdateHistoryItems runs.
        /// </summary>
        public void HistoryForward(object parameter)
        {
            var selectedItemIndex = HistoryItems.ToList().FindIndex(h => h.IsSelected == true);
            if (selectedItemIndex > 0)
            {
                HistoryItems[selectedItemIndex].IsSelected = false;
                selectedItemIndex--;
                GotoFolderFromHistory(selectedItemIndex);
            }
            _loadContentHelper.UpdateHistoryItems();
        }

        /// <summary>
        /// Clears the current history selection before opening the clicked entry; if the clicked
        /// entry is not in HistoryItems, no entry stays selected afterwards.
        /// </summary>
        public void HistoryItemClick(HistoryItem historyItem)
        {
            var selectedItemIndex = HistoryItems.ToList().FindIndex(h => h.IsSelected == true);
            if (selectedItemIndex != -1)
            {
                HistoryItems[selectedItemIndex].IsSelected = false;
            }
            selectedItemIndex = HistoryItems.IndexOf(historyItem);
            if (selectedItemIndex != -1)
            {
                GotoFolderFromHistory(selectedItemIndex);
            }
            _loadContentHelper.UpdateHistoryItems();
        }

        /// <summary>
        /// Resolves a history entry back to a live folder and opens it. The entry's RelativePath is
        /// split on backslashes and walked from the root, matching child titles case-insensitively
        /// and adding unloaded placeholder folders where a part is missing. For example,
        /// Docs\Reports\Q1 gives three parts, the loop starts at the second, and finds or creates
        /// Reports under the root and then Q1 under Reports. Nothing happens when the index is out
        /// of range or no target is resolved.
        /// </summary>
        private void GotoFolderFromHistory(int index)
        {
            if (index >= 0 && index < HistoryItems.Count)
            {
                //Extract from HistoryItemMain the folder path and locate the folder in the FolderHierarchy (same as we already did from Recent Files)
                HistoryItem historyItem = HistoryItems[index];
                var historyFolder = historyItem.FolderItem;
                FolderItem targetFolder = null;
                var root = historyFolder.Root;
                // The path walk runs only when the entry's root is still one of the roots in
                // FoldersTree.
                if (root != null && FoldersTree.IndexOf(root) != -1)
                {                    
                    //Loop on path parts, creating the missing folders on the way
                    var pathParts = historyFolder.RelativePath.Split('\\');
                    FolderItem currFolder = root;
                    for (int i = 1; i < pathParts.Length; i++)
                    {
                        var pathPart = currFolder.Folders.Where(f => f.Title.Equals(pathParts[i], StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (pathPart == null)
                        {
                            // Placeholder folders are marked IsLoaded = false and attached to
                            // their parent, so the tree holds every part of the path.
                            pathPart = new FolderItem(pathParts[i])
                            {
                                IsLoaded = false,
                                Parent = currFolder,
                                Modified = DateTime.Now,
                                IsShareFolderSupported = this.IsShareFolderSupported
                            };
                            currFolder.Folders.Add(pathPart);
                        }
                        currFolder = pathPart;
                    }
                    // The rebuilt folder's path must match the stored path, ignoring case, before
                    // it is accepted as the target.
                    if (currFolder.RelativePath.Equals(historyFolder.RelativePath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        targetFolder = currFolder;
                    }
                }
                else if (historyFolder == root && root.Type == RootItemType.Shared)
                {
                    // Reached when the history folder is itself a Shared root that is not in
                    // FoldersTree; it is used directly, without a path walk.
                    targetFolder = historyFolder;
                }
                if (targetFolder != null)
                {                    
                    targetFolder.IsFolderSelected = true;
                    if (index > -1 && index < HistoryItems.Count)
                    {
                        historyItem.IsSelected = true;
                    }               
                    //fill the contents of the target folder
                    if (historyItem is HistorySearchResultItem)
                    {
                        //Must be after the folder was selected so that browser will present the unique folder and the relevant search criteria                            
                        SearchInStorage(historyItem);
                    }
                    else
                    {                        
                        // Plain history entries load the folder through the normal folder-change
                        // path.
                        SelectedFolderChangedExecute(targetFolder);
                    }
                }
            }
        }
        #endregion History and navigation methods

        /// <summary>
        /// Opens the parent of the current folder; with no current folder, or at a folder without a
        /// parent, it does nothing.
        /// </summary>
        public void GotoUpLevel(object parameter)
        {
            if (CurrentFolder != null && CurrentFolder.Parent != null)
            {
                SelectedFolderChangedExecute(CurrentFolder.Parent);
            }
        }


        /// <summary>
        /// Applies an update to the in-memory copy of a storage item, records it in the files cache
        /// and may reload the view. The item is looked up in turn as an entry found in FilesList,
        /// as a child of the current folder matched by title, or as a folder reached from the
        /// breadcrumbs through FindStorageItem.
        /// </summary>
        private void UpdateStorageItemMessageHandler(UpdateStorageItemMessage message)
        {
            try
            {
                //The relevant action is operated from passing a function + storage item to update                
                var message1 = message;
                //We should update the item in the files grid and not refresh from Api because
                //the Api might still not updated db and using it for refresh will not be up to date
                //so we updqte the item in the files grid or in sub folders
                if (CurrentFolder != null && message1 != null && message1.StorageItem != null)
                {
                    bool isCurrentFolder = false;
                    if (FilesList.Contains(message1.StorageItem))
                    {
                        message1.Action?.Invoke(message1.StorageItem);
                        isCurrentFolder = true;
                    }
                    //Check if storage item is direct sub folder of current folder
                    else if (CurrentFolder.RelativePath.Equals(message1.StorageItem.Parent?.RelativePath ?? "", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //Check if storage item is in the list of files, cannot use FilesList.Contains since there might be new instance with the same path
                        var fileListItem = FilesList.SingleOrDefault(f => f.Title.Equals(message1.StorageItem.Title));
                        // SingleOrDefault throws if two items in FilesList share the title, and
                        // the title comparison is case-sensitive; isCurrentFolder is set even when
                        // no item matched.
                        if (fileListItem != null)
                        {
                            message1.Action?.Invoke(fileListItem);
                        }
                        isCurrentFolder = true;
                    }
                    else
                    {
                        // Items outside the current folder are searched for among the breadcrumb
                        // folders and leave isCurrentFolder false, so they never trigger a folder
                        // reload.
                        var folderItem = FindStorageItem(Breadcrumbs.Folders.ToList(), message1.StorageItem);
                        if (folderItem != null)
                        {
                            message1.Action?.Invoke(folderItem);
                        }
                    }

                    // OldName carries either a marker string that chooses the cache operation or,
                    // in the default branch, the previous name of a renamed item.
                    switch (message1.OldName)
                    {
                        case "___UPDATE_STORAGE_ITEM___":
                            _filesCacheService.UpdateFileCacheInDb(message1.StorageItem, message1.StorageItem.Title);
                            break;
                        case "___CREATE_NEW_FOLDER___":
                            _filesCacheService.UpdateFileCacheInDb(message1.StorageItem, null);
                            break;
                        case "___DELETE_STORAGE_ITEM___":
                            _filesCacheService.DeleteFilesCacheFromDB(message1.StorageItem);
                            break;
                        default:
                            _filesCacheService.UpdateFileCacheInDb(message1.StorageItem, message1.OldName);
                            break;
                    }

                    // Without the files cache, a refresh is forced unless the sender set
                    // IsNeedRefresh to false; a null value counts as a request.
                    if (!_filesCacheService.IsUseFilesCache && message1.IsNeedRefresh != false)
                    {
                        message1.IsNeedRefresh = true;
                    }

                    //When we rename we also need to update UI when the change happens in a sub folder to the selected folder
                    //If we also need to refresh the folder - reload it from server since it might also be cached files that need to update
                    //for example update when user modify a file - we update the cache and the original file is updated from the middleware. In order to present the new modified content
                    //The content might come from cache or from server - server content is preffered     
                    var application = Application.Current;
                    var dispatcher = application != null ? application.Dispatcher : null;
                    // When there is no current Application, the UI step is skipped, but the cache
                    // update above has already happened.
                    if (dispatcher != null)
                    {
                        // The lambda runs later on the UI thread, so the surrounding catch does
                        // not see exceptions thrown inside it.
                        dispatcher.InvokeAsync(() =>
                        {
                            if (message1.IsNeedRefresh == true && isCurrentFolder)
                            {
                                // In search mode the search is run again with the current
                                // SearchText instead of reloading the folder.
                                if (IsAllDrivesSearch || IsStorageSearchMode)
                                {
                                    _loadContentHelper.LoadSearchContent(this.CurrentFolder, SearchText, null);
                                }
                                else
                                {
                                    // The selected files are captured before the reload and passed
                                    // to SelectedFolderChangedExecute along with the refresh flag.
                                    var currSelectedFolder = this.CurrentFolder;
                                    var selectedFiles = FilesList.Where(f => f.IsSelected == true).ToList();
                                    SelectedFolderChangedExecute(currSelectedFolder, selectedFiles, true, false, message1.IsNeedRefresh == true);
                                }
                            }
                            else
                            {
                                //Update the content of the Selected files
                                SelectedFilesChangedExecute(FilesList.Where(f => f.IsSelected == true).Cast<object>().ToList());
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown before the dispatcher call are logged and then rethrown to the
                // caller.
                GalsaRio.Log.Logger.Error(ex);
                throw;
            }
        }
    }
}
