/*
 * Handles the drive-list commands (pin, unpin, hide, unhide, move up or down, change category,
 * reset order) and a few other window actions. Each drive command changes a RootItem in
 * FoldersTree, writes the same values into the matching Configuration storage entry by
 * StorageSpaceId, and then sends them to the server through ShareSoapHandler on a background task.
 * The rest keeps the current folder, status bar and search state in step, packs clipboard commands
 * into parameter lists, and drives the taskbar progress from TasksQueue.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using GongSolutions.Wpf.DragDrop;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Shell;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using Provision = DorviVio.Windows.Common.Provision;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState
    {
        private void DriveGroupChangeCommandExecute(object parameter)
        {
            // The command parameter must be a List<object> with the request string first and the
            // RootItem second; any other shape, or a null in either slot, does nothing.
            if (parameter is List<object> parameters && parameters.Count > 1)
            {
                var req = parameters[0] as string;
                var drive = parameters[1] as RootItem;

                if (req == null || drive == null) return;

                RootItem group = null;
                // A branch runs only when the drive's state actually changes, so pinning an
                // already pinned drive matches no branch. Order4UI becomes the target group's base
                // constant plus the drive's own Order, and the sort below uses it to place the
                // drive within that group.
                if (req.Equals(RootItem.StringPin) && !drive.IsPinned)
                {
                    drive.Order4UI = RootItem.ORDER_PINNED + (int)drive.Order;
                    group = FoldersTree.SingleOrDefault(f => f.IsPinnedGroup);
                }
                else if (req.Equals(RootItem.StringUnpin) && drive.IsPinned)
                {
                    drive.Order4UI = RootItem.ORDER_YOUR + (int)drive.Order;
                    group = FoldersTree.SingleOrDefault(f => f.IsYourGroup);
                }
                else if (req.Equals(RootItem.StringHide) && !drive.IsHidden)
                {
                    drive.Order4UI = RootItem.ORDER_HIDDEN + (int)drive.Order;
                    group = FoldersTree.SingleOrDefault(f => f.IsHiddenGroup);
                }
                else if (req.Equals(RootItem.StringUnhide) && drive.IsHidden)
                {
                    drive.Order4UI = RootItem.ORDER_YOUR + (int)drive.Order;
                    group = FoldersTree.SingleOrDefault(f => f.IsYourGroup);
                }

                // A drive that moves into a collapsed group is hidden from view. A request that
                // changes nothing leaves group null here, and then visibility is kept as it is.
                if (group != null)
                {
                    drive.IsVisible = group.IsGroupExpanded;
                }

                // The list is sorted by Order4UI so that each drive's move availability and the
                // group expanders are computed against the new display order.
                var storages = FoldersTree.OrderBy(f => f.Order4UI).ToList();

                storages.ForEach(s => _storageListHandler.SetMoveAvailability(s, storages));
                _storageListHandler.SetGroupExpander(storages);

                // Assigning a new collection built from the sorted list applies the new order;
                // FoldersTree is not reordered in place.
                FoldersTree = new System.Collections.ObjectModel.ObservableCollection<RootItem>(storages);
                Configuration.Instance.UpdateSettings(config =>
                {
                    // The settings entry is found by StorageSpaceId. If no entry matches, the
                    // local configuration is left as it is, but the server update below still
                    // runs.
                    var settings = config.Storages.FirstOrDefault(s => s.StorageSpaceId.Equals(drive.StorageInfo.StorageSpaceId));
                    if (settings != null)
                    {
                        settings.UserStorageProperties.IsPinned = drive.IsPinned;
                        settings.UserStorageProperties.IsHidden = drive.IsHidden;
                    }

                    return true;
                });

                UpdateUserStorageProperties(drive);
            }
        }

        private void DriveMoveCommandExecute(object parameter)
        {
            if (parameter is List<object> parameters && parameters.Count > 1)
            {
                var req = parameters[0] as string;
                var drive = parameters[1] as RootItem;

                if (req == null || drive == null) return;

                // Moving swaps both Order and Order4UI with the neighbour at oldIndex - 1 or
                // oldIndex + 1. Keeping both values in step means a later sort by Order4UI gives
                // the same order as the Remove and Insert below.
                var oldIndex = FoldersTree.IndexOf(drive);
                var oldOrder = drive.Order;
                var oldUIOrder = drive.Order4UI;

                RootItem workItem = null;
                if (req.Equals(RootItem.StringMoveUp))
                {
                    workItem = FoldersTree[oldIndex - 1];
                    drive.Order = workItem.Order;
                    drive.Order4UI = workItem.Order4UI;

                    workItem.Order = oldOrder;
                    workItem.Order4UI = oldUIOrder;

                    FoldersTree.Remove(drive);
                    FoldersTree.Insert(oldIndex - 1, drive);
                }
                else if (req.Equals(RootItem.StringMoveDown))
                {
                    workItem = FoldersTree[oldIndex + 1];
                    drive.Order = workItem.Order;
                    drive.Order4UI = workItem.Order4UI;

                    workItem.Order = oldOrder;
                    workItem.Order4UI = oldUIOrder;

                    FoldersTree.Remove(drive);
                    FoldersTree.Insert(oldIndex + 1, drive);
                }

                // Only the two swapped drives change position, so only their move availability is
                // recalculated.
                _storageListHandler.SetMoveAvailability(drive, FoldersTree);
                _storageListHandler.SetMoveAvailability(workItem, FoldersTree);

                Configuration.Instance.UpdateSettings(config =>
                {
                    var settings = config.Storages.FirstOrDefault(s => s.StorageSpaceId.Equals(drive.StorageInfo.StorageSpaceId));
                    if (settings != null)
                    {
                        settings.UserStorageProperties.OrderValue = drive.Order;

                        settings = config.Storages.FirstOrDefault(s => s.StorageSpaceId.Equals(workItem.StorageInfo.StorageSpaceId));
                        if (settings != null)
                        {
                            settings.UserStorageProperties.OrderValue = workItem.Order;
                        }
                    }

                    return true;
                });

                // Both swapped drives are sent to the server, because both of their Order values
                // changed.
                UpdateUserStorageProperties(new[] { drive, workItem });
            }
        }

        private void DriveCategoryChangeCommandExecute(object parameter)
        {
            if (parameter is List<object> parameters && parameters.Count > 1)
            {
                var category = parameters[0] as Provision.DriveCategory;
                var drive = parameters[1] as RootItem;

                if (category == null || drive == null) return;

                // The new category is set on the RootItem first, because
                // UpdateUserStorageProperties reads DriveCategory.Id from the item, not from the
                // configuration.
                drive.DriveCategory = category;
                Configuration.Instance.UpdateSettings(config =>
                {
                    var settings = config.Storages.FirstOrDefault(s => s.StorageSpaceId.Equals(drive.StorageInfo.StorageSpaceId));
                    if (settings != null)
                    {
                        settings.UserStorageProperties.CategoryId = category.Id;
                    }

                    return true;
                });

                UpdateUserStorageProperties(drive);
            }
        }

        private void DriveResetOrderCommandExecute(object parameter)
        {
            var configuration = Configuration.Instance;

            foreach (var drive in FoldersTree)
            {
                // Order is cleared on every drive and in every configuration entry, so the rebuild
                // below starts with no user order.
                drive.Order = null;
            }

            configuration.UpdateSettings(conf =>
            {
                conf.Storages.ForEach(s => s.UserStorageProperties.OrderValue = null);
                return true;
            });

            // Only save user drives
            UpdateUserStorageProperties(FoldersTree.Where(s => s.StorageInfo != null));

            // UpdateUserStorageProperties has already copied the StorageInfo objects into its own
            // list before this point, so clearing the tree does not empty what is sent to the
            // server. The tree is then rebuilt from the stored configuration.
            FoldersTree.Clear();
            RefreshStoragesListInternal(configuration.Storages.ConvertAll(s => s.ToStorageInfo()));
        }

        private void UpdateUserStorageProperties(RootItem rootItem)
        {
            UpdateUserStorageProperties(new[] { rootItem });
        }

        /// <summary>
        /// The current pinned, hidden, order and category values are copied from each item onto its
        /// StorageInfo before the batch is sent. The list is built on the calling thread. The send
        /// runs on the thread pool and is not awaited, so the command returns without waiting for
        /// the server.
        /// </summary>
        private void UpdateUserStorageProperties(IEnumerable<RootItem> rootItems)
        {
            var storageInfos = new List<StorageInfo>();
            foreach (var drive in rootItems)
            {
                drive.StorageInfo.UserStorageProperties.IsPinned = drive.IsPinned;
                drive.StorageInfo.UserStorageProperties.IsHidden = drive.IsHidden;
                drive.StorageInfo.UserStorageProperties.OrderValue = drive.Order;
                drive.StorageInfo.UserStorageProperties.CategoryId = drive.DriveCategory.Id;

                storageInfos.Add(drive.StorageInfo);
            }

            System.Threading.Tasks.Task.Run(() => ShareSoapHandler.Instance.UpdateUserStorageProperties(storageInfos));
        }

        private void CloseUploadNoificationBannerExecute(object parameter)
        {
            // The banner is turned off in the settings, and the time of the change is stored in
            // UTC.
            Configuration.Instance.UpdateSettings(config =>
            {
                config.UserSettings.IsShowUploadFileNotificationBanner = false;
                config.UserSettings.LastUploadFileNotificationUpdated = DateTime.UtcNow;
                return true;
            });
            // The banner property is raised by hand, since no setter in this method changes it.
            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsShowUploadFileNotificationBanner));
        }

        /// <summary>
        /// Opening a folder sets both the breadcrumb and the current folder, sets the total to
        /// count with nothing selected, and leaves any search mode.
        /// </summary>
        public void SetCurrentFolder(FolderItem folderItem, int count)
        {
            BreadcrumbsCurrentItem = folderItem;
            CurrentFolder = folderItem;
            ResetStatusBarTotals(count);
            ClearSearchMode();
        }

        public void ResetStatusBarTotals(int count)
        {
            StatusInfo.TotalCount = count;
            StatusInfo.SelectedCount = 0;
            StatusInfo.SelectedSize = 0;
        }

        private void ClearSearchMode()
        {
            IsStorageSearchMode = false;
            IsAllDrivesSearch = false;
            SearchText = "";
            // SearchSelectedValue is signalled by hand because none of the assignments above sets
            // it directly.
            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(SearchSelectedValue));
        }

        private void ClipboardCopyFromStorage(IList<object> selectedItems)
        {
            // A null or empty selection does nothing. Only the first item decides the slot: shared
            // file items go in the third position of the copy parameters, and all other items go
            // in the second.
            if (selectedItems != null && selectedItems.Count > 0)
            {
                if (selectedItems[0] is SharedFileItem)
                {
                    _copyCommand.Execute(new System.Collections.Generic.List<object>() { Clipboard, null, selectedItems });
                }
                else
                {
                    _copyCommand.Execute(new System.Collections.Generic.List<object>() { Clipboard, selectedItems, null });
                }
            }
        }

        private void ClipboardCutFromStorage(IList<object> selectedItems)
        {
            // Cut always passes the selection in the second position and null in the third.
            _cutCommand.Execute(new System.Collections.Generic.List<object>() { Clipboard, selectedItems, null });
        }

        private void ClipboardPasteToStorage(FolderItem folderItem)
        {
            // The paste target is passed together with whether the current drive is a backup
            // drive.
            _pasteCommand.Execute(new List<object>() { Clipboard, folderItem, IsCurrentBackupDrive });
        }

        private void UpdateTaskbarItem(FileActivityItem item, FileActivityTaskChange action)
        {
            // Only queued or running tasks count as pending. Finished tasks stay in TasksQueue and
            // count as complete in the progress fraction.
            var list = TasksQueue.ToList().FindAll(t => t.IsQueue || t.IsProgress);
            if (list.Count > 0)
            {
                var progressItems = list.Where(t => t.IsProgress);
                // If any task is running, the taskbar shows a measured bar; if tasks are only
                // queued, it shows indeterminate progress.
                var progressState = progressItems.Count() > 0 ? System.Windows.Shell.TaskbarItemProgressState.Normal : System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                if (TaskbarItem.ProgressState != progressState)
                {
                    TaskbarItem.ProgressState = progressState;
                }
                if (progressState == System.Windows.Shell.TaskbarItemProgressState.Normal)
                {
                    var sum = progressItems.Sum(t => t.ProgressPercent);
                    // Example: 4 tasks with 1 done, 2 queued and 1 at 80 percent gives (4 - 3) / 4
                    // = 0.25, plus 80 / 4 / 100 = 0.2, for a value of 0.45.
                    TaskbarItem.ProgressValue = (1f * (TasksQueue.Count - list.Count) / TasksQueue.Count) + (sum / TasksQueue.Count / 100f);
                }

                // Start offline tasks
                if (item != null && TasksQueue.Contains(item) && item.IsQueue && item.HasProcessedActions && !item.IsCanStartOffline && !IsOnline)
                {
                    // The item is marked startable offline on a thread-pool task; the returned
                    // task is not awaited.
                    var task = System.Threading.Tasks.Task.Run(() => PostponedStarOfflineItems(item));
                }
            }
            else if (action == FileActivityTaskChange.Finished && item?.Status == FileActivityStatus.Failed)
            {
                TaskbarItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
                TaskbarItem.Description = string.IsNullOrEmpty(item.ErrorMessage) ? item.WarningMessage : item.ErrorMessage;
            }
            else
            {
                // With no pending work and no failure, the taskbar progress indicator is removed.
                TaskbarItem.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            }
        }

        /// <summary>
        /// An item whose earlier actions already ran online holds only local steps now, so it may
        /// go on offline: it is marked startable offline and the file activity queue starts it.
        /// </summary>
        private void PostponedStarOfflineItems(FileActivityItem item)
        {
            item.IsCanStartOffline = true;
        }
    }
}
