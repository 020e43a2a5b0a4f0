/*
 * Turns a list of selected items into the main window's selection state, and handles inline title
 * edits that either create a folder or rename an item. SelectedFilesChangedExecute marks the
 * chosen rows, then derives the IsCan… flags from the first selected item's root storage info, the
 * current mode and the selection count, and updates the status bar. BeginningEdit raises IsEditing
 * and ListViewCommitEditing lowers it again. On commit, an item with no previous title goes to
 * NewFolderAsync, which queues a CreateFolder activity unless a loaded folder already has that
 * name; a changed title goes to RenameFileAsync.
 */
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Preview;
using DorviVio.Windows.Preview.Common;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common;
using GalsaRio.Log;
using GalsaRio.PostSharp.Logging;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Interop.Word;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.Sync;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Explorer.Utils;
using GalsaRio.Common.Wpf;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using Binding = System.Windows.Data.Binding;
using System.IO;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IMainWindowState
    {
        #region Filters / Compare / Selected properties

        /// <summary>
        /// An empty FilesList returns before the processing flag is set, so the finally block does
        /// not run. A parameter that is not an IList&lt;object&gt; returns inside the try, so the
        /// fallback action strings and the SelectedFiles notification still run.
        /// </summary>
        [LogTrace(LogTraceOptions.Parameters)]
        public void SelectedFilesChangedExecute(object oSelectedItems)
        {
            if (FilesList.Count < 1)
                return;

            isSelectedFilesChangedProcessing = true;

            try
            {
                var selectedItems = (oSelectedItems as IList<object>);
                if (selectedItems == null)
                    return;

                SelectedFiles = selectedItems;
                // Only this first element feeds the permission, sync, version and check-out flags;
                // all other selected items count only through counts, types, sharing and
                // favourites.
                var rootSelectedItem = selectedItems.Count > 0 ? selectedItems[0] as StorageItem : null;
                // Cast is lazy, so every element must be a StorageItem or enumerating this
                // sequence throws InvalidCastException.
                var selectedStorageItems = selectedItems.Cast<StorageItem>();

                SelectedFile = rootSelectedItem;
                selectedStorageItems.ToList().ForEach(f =>
                {
                    f.IsSelected = true;
                });

                // Rows that were deselected are cleared here, so each row's IsSelected ends up
                // true only for items in the current selection.
                FilesList.ToList().ForEach(f =>
                {
                    f.IsSelected = selectedStorageItems.Contains(f);
                });

                var isAllowDownload = rootSelectedItem?.Root?.StorageInfo?.IsAllowDownload == true;
                // Writing is also refused on the backup drive, which disables sync, check-out and
                // check-in below.
                var isCanWrite = rootSelectedItem?.Root?.StorageInfo?.IsCanWrite == true && !IsCurrentBackupDrive;
                var trackChanges = rootSelectedItem?.Root?.StorageInfo?.PolicySettings?.TrackChanges == true;

                IsNothingSelected = IsStorageMode && IsInsideFolder && selectedItems.Count == 0;
                IsCanDownload = selectedItems.Count > 0;
                IsAnyFileOrFolderSelected = selectedItems.Count > 0;
                IsAnyFileSelected = selectedStorageItems.Where(s => s is FileItem).Count() > 0;
                IsOnlyFilesSelected = selectedItems.Count > 0 && selectedStorageItems.Where(s => s is FileItem).Count() == selectedItems.Count;
                IsSingleFileOrFolderSelected = selectedItems.Count == 1;
                IsSingleFolderSelected = (selectedItems.Count == 1) && selectedItems[0] is FolderItem;
                var itemsShared = selectedStorageItems.Any(s => s.IsShared);
                // When no selected item is shared and only files are selected, only the first
                // item's parent chain is checked, so one shared ancestor blocks tagging.
                if (!itemsShared && IsOnlyFilesSelected)
                    itemsShared = HasSharedParent(selectedStorageItems.Take(1));

                IsCanTag = !IsSearchMode && IsTagSupported && IsOnlyFilesSelected && !itemsShared && !IsCurrentBackupDrive;
                IsCanEditShare = (selectedItems.Count == 1 && rootSelectedItem.IsShared);
                IsCanSendAsLink = IsAnyFileOrFolderSelected && !IsCurrentBackupDrive;

                // With write and download rights, a single item can be removed from sync only if
                // it is already synced, while two or more items can always be removed.
                if (IsDesktopSyncEnabled && rootSelectedItem?.IsDesktopSync == true)
                {
                    IsCanAddToSync = !IsSearchMode && isCanWrite && isAllowDownload;
                    IsCanRemoveFromSync = (!IsSearchMode && ((selectedItems.Count == 1 && rootSelectedItem.IsSynced) || (selectedItems.Count > 1))) && isCanWrite;
                }
                else
                {
                    IsCanAddToSync = false;
                    IsCanRemoveFromSync = false;
                }

                IsCanView = IsSingleFileOrFolderSelected && rootSelectedItem is FileItem file && file.ViewSupportStatus == ViewSupportStatus.Yes;

                // Media files the viewer rejects can still be viewed through the media player; the
                // extension is lower-cased first, so "Clip.MP4" is looked up as ".mp4".
                if ((rootSelectedItem != null) && !IsCanView && IsOnlyFilesSelected && IsSingleFileOrFolderSelected && IsMediaPlayerEnabled)
                {
                    IsCanView = MediaPlayerExtensions.Contains(Path.GetExtension(rootSelectedItem.Title).ToLower());
                }

                IsCanShowVersions = IsSingleFileOrFolderSelected && rootSelectedItem is FileItem && rootSelectedItem.VersionsCount > 0;
                // Check-out needs an empty CheckOutBy; check-in needs it set and CheckedOutLock
                // false, so the two flags are never true together.
                IsCanCheckOut = !IsSearchMode && IsSingleFileSelected && (string.IsNullOrEmpty(rootSelectedItem.CheckOutBy)) && isCanWrite;
                IsCanCheckIn = !IsSearchMode && IsSingleFileSelected && (!string.IsNullOrEmpty(rootSelectedItem.CheckOutBy)) && !rootSelectedItem.CheckedOutLock && isCanWrite;
                // Tri-state value for a select-all box: 5 of 5 gives true, 0 gives false, and 3 of
                // 5 gives null.
                IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == FilesList.Count ? true : (selectedItems.Count == 0 ? false : (bool?)null);
                // A mix of favourite and non-favourite items enables both the delete and the add
                // favourite flags.
                IsCanDeleteFavouriteItems = IsAnyFileOrFolderSelected && selectedStorageItems.Any(s => s.FavoriteId != null);
                IsCanAddFavouriteItems = IsAnyFileOrFolderSelected && selectedStorageItems.Any(s => s.FavoriteId == null);
                IsCanWatches = trackChanges && IsStorageMode && (IsOnlyFilesSelected || IsOnlyFoldersSelected);
                IsOwnerAccess = rootSelectedItem?.Root?.StorageInfo?.Access == StorageAccess.Owner;
                StringWorkflowAction = rootSelectedItem?.StringWorkflowAction;
                StringWatchAction = rootSelectedItem?.StringWatchAction;

                IsAllowWebEdit = IsAllowWebEditSupported && !IsCurrentBackupDrive && IsSingleFileSelected && (rootSelectedItem as FileItem).IsEditOnlineSuported && rootSelectedItem.Root.StorageInfo?.IsAllowWebEdit == true;

                // Policy-related properties are refreshed only for a single item, using its root
                // and parent.
                if (IsSingleFileOrFolderSelected)
                {
                    UpdatePolicyRelatedProperties(rootSelectedItem.Root, rootSelectedItem.Parent);
                }

                StatusInfo.SelectedCount = selectedItems.Count;
                // A mixed selection with folders reports a size of 0, not a partial sum.
                if (IsOnlyFilesSelected)
                    StatusInfo.SelectedSize = selectedStorageItems.Sum(f => f.Size);
                else
                    StatusInfo.SelectedSize = 0;
            }
            finally
            {
                // Null action strings from the first item, or from an early return, fall back to
                // the default create-workflow and watch labels.
                if (StringWorkflowAction == null)
                    StringWorkflowAction = sStringCreateWorkflow;

                if (StringWatchAction == null)
                    StringWatchAction = sStringWatch;

                NotifyPropertyChangedServices.SignalPropertyChanged(this, "SelectedFiles");
                isSelectedFilesChangedProcessing = false;
            }
        }

        /// <summary>
        /// Stops at the first item with any shared ancestor; an empty sequence returns false.
        /// </summary>
        private bool HasSharedParent(IEnumerable<StorageItem> storageItems)
        {
            foreach (var si in storageItems)
            {
                var b = si.Parents.Any(p => p.IsShared);
                if (b)
                    return b;
            }
            return false;
        }


        /// <summary>
        /// A new folder row has no server URL yet (NewFolderCommand inserts it without one); any
        /// other item is an existing folder whose title was edited. The server creates the folder
        /// through the file activity queue (CreateFolderTask), as renames go through it.
        /// </summary>
        private async void NewFolderAsync(StorageItem storageItem)
        {
            var item = storageItem;
            try
            {
                // The duplicate check only sees folders already loaded in FilesList and ignores
                // case, so "Docs" clashes with "docs".
                IsLoadingFiles = true;
                if (string.IsNullOrEmpty(item.FileUrl))
                {
                    // Used only in the error message: "\" when the item has no path, otherwise the
                    // path followed by "/".
                    string parentPath = string.IsNullOrEmpty(item.FullPath) ? @"\" : item.FullPath + "/";

                    if (FilesList.Any(f => f != item && f.IsFolder && f.Title.Equals(item.Title, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        MessageBox.Show(parentPath + item.Title + " " + Resources.LocaleStrings.Instance.StringErrorFolderExist, "DorviVio Desktop");
                        // Refreshing the folder drops the unsaved duplicate row from the list.
                        RefreshCurrentFolder();
                        return;
                    }
                    else
                    {
                        // The folder is only queued here, so IsLoadingFiles is cleared as soon as
                        // the item is enqueued, not when the server finishes.
                        App.Instance.FileActivityHandler.AddToQueue(new DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem(item) { Action = DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityAction.CreateFolder });
                    }
                }
                else
                {
                    RefreshCurrentFolder();
                }

                return;
            }
            catch (OperationCanceledException)
            {
                // A cancellation reloads the folder without showing any message.
                RefreshCurrentFolder();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Create folder");
                MessageBox.Show("Create folder error: " + e.Message);
                RefreshCurrentFolder();
            }
            finally
            {
                IsLoadingFiles = false;
            }
        }


        /// <summary>
        /// Pending cache refreshes are cancelled before edit mode starts; IsEditing stays true
        /// until ListViewCommitEditing clears it in its finally block.
        /// </summary>
        [LogTrace]
        private void BeginningEdit(StorageItem storageItem)
        {
            CancelCacheRefresh();
            IsEditing = true;
        }

        /// <summary>
        /// Expects parameters in the order item, previous title, new title; every exit path,
        /// including early returns, clears IsEditing.
        /// </summary>
        [LogTrace(LogTraceOptions.Parameters)]
        private void ListViewCommitEditing(IList<object> parameters)
        {
            try
            {
                if (parameters == null || parameters.Count < 3)
                    return;

                var item = (parameters.Count > 0) ? (StorageItem)parameters[0] : null;
                var preTitle = (parameters.Count > 1) ? (string)parameters[1] : null;
                var title = (parameters.Count > 2) ? (string)parameters[2] : null;

                if (item == null || string.IsNullOrEmpty(title))
                    return;

                item.IsEditMode = false;
                // The new title is assigned before NewFolderAsync runs because its duplicate check
                // compares item.Title against other folders.
                if (preTitle == null)//new folder
                {
                    item.Title = title;
                    NewFolderAsync(item);
                    return;
                }

                // Skips the rename when the item's title no longer matches the previous title or
                // nothing changed; for example, "a.txt" committed as "a.txt" does nothing.
                if (!preTitle.Equals(item.Title) || preTitle == title)
                    return;

                RenameFileAsync(item, title);
            }
            finally
            {
                IsEditing = false;
            }
        }
        #endregion
    }

}
