/*
 * Handles renaming in the file grid, double-click and breadcrumb navigation, and mirrors file
 * activity tasks into TasksQueue for the main window. A grid edit passes through
 * RenameFileEndingExecute into CommitGridTitleEdit, which either creates a new folder or queues a
 * rename on the app's FileActivityHandler. The shared IsEditing flag stays set while an edit or an
 * open is in progress, and FileDoubleClickExecute ignores double-clicks while it is set. Task
 * events insert items at the head of TasksQueue on the UI dispatcher and subscribe to their
 * changes to refresh the taskbar; removal unsubscribes them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Explorer.Handlers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Log;
using Application = System.Windows.Application;
using FileActivityAction = DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityAction;
using IDropTarget = GongSolutions.Wpf.DragDrop.IDropTarget;
using DorviVio.Windows.Common.Wpf.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.Main {

    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel {

        #region ListView

        /// <summary>
        /// parameters[0] is the edited item and parameters[1] a message id. With fewer than two
        /// entries nothing is changed, but the finally block still clears IsEditing.
        /// </summary>
        private void ListViewCancelEditing(IList<object> parameters) {
            try {
                if (parameters == null || parameters.Count < 2) {
                    return;
                }

                // The guard above ensures two entries, so both casts always run, and a wrong type
                // throws. When the id is null, the item is taken out of FilesList instead of only
                // leaving edit mode.
                var item = parameters.Count > 0 ? (StorageItem)parameters[0] : null;
                var messageId = parameters.Count > 1 ? (string)parameters[1] : null;

                if (item != null) {
                    item.IsEditMode = false;

                    if (messageId == null) {
                        FilesList.Remove(item);
                    }
                }
            }
            finally {
                IsEditing = false;
            }
        }

        /// <summary>
        /// IsEditing is held true while the open command runs on the current selection.
        /// </summary>
        private async void EnterKeyCommandExecute(object obj) {
            try {
                IsEditing = true;
                OpenStorageFileCommand.Execute(SelectedFiles);
                IsEditing = false;
            } catch (Exception ex) {
                Logger.Error(ex);
                HandleException(ex);
            }
        }

        /// <summary>
        /// Runs when a grid cell's edit ends. The null check sits outside the try, so the finally
        /// block runs only for a real event, and it leaves IsEditing set while the edit is
        /// cancelled and the cell stays open.
        /// </summary>
        private void RenameFileEndingExecute(DataGridCellEditEndingEventArgs e) {
            if (e == null) {
                return;
            }

            try {
                if (e.Column == null || e.EditingElement == null || e.Row == null || e.Row.DataContext == null) {
                    return;
                }

                var storageItem = e.Row.DataContext as StorageItem;
                if (storageItem == null) return;
                // A text column's editing element is the TextBox itself; a templated cell holds one.
                var textBox = e.EditingElement as TextBox ?? e.EditingElement.FindChildByType<TextBox>();
                if (textBox == null) return;

                if (e.EditAction == DataGridEditAction.Commit) {
                    Logger.Debug("Renaming from DataGrid, Commiting...");
                    // UpdateSource pushes the typed text into the item's Title and runs binding
                    // validation, so CommitGridTitleEdit later reads the new name from the item.
                    var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                    bindingExpression?.UpdateSource();

                    if (bindingExpression.HasError) {
                        var errors = System.Windows.Controls.Validation.GetErrors(textBox);
                        // Only the first validation error is shown, and cancelling keeps the cell
                        // open for correction.
                        View.ShowMessageBox(errors[0].ErrorContent?.ToString() ?? "");
                        e.Cancel = true;
                    }
                    else {
                        e.Cancel = !CommitGridTitleEdit(storageItem, textBox.Tag);
                        if (!e.Cancel) {
                            // The column becomes read-only again only after an accepted commit.
                            e.Column.IsReadOnly = true;
                        }
                    }
                }
                else if (e.EditAction == DataGridEditAction.Cancel) {
                    e.Column.IsReadOnly = true;

                    // A null Tag marks a new folder, so cancelling drops the placeholder row.
                    // Otherwise the old title held in Tag is restored.
                    if (textBox.Tag == null) {
                        FilesList.Remove(storageItem);
                    }
                    else if (textBox.Tag != null) {
                        storageItem.Title = textBox.Tag?.ToString() ?? "";
                    }
                }
            } finally {
                if (!e.Cancel) {
                    IsEditing = false;
                }
            }
        }

        /// <summary>
        /// The grid's commit of an edited title, which the cell has already written to the item;
        /// preTitle is the edit box's Tag, the title before the edit (null for a new folder).
        /// False when the name is empty or taken, so the cell stays open.
        /// </summary>
        private bool CommitGridTitleEdit(StorageItem storageItem, object preTitle) {
            // Trailing dots and spaces are dropped, so "Report. ." becomes "Report" and "..."
            // becomes empty.
            var newFileName = storageItem.Title.TrimEnd('.', ' ');
            // As in the icons view, an empty name is not committed: the cell stays open.
            if (string.IsNullOrEmpty(newFileName)) return false;

            // The comparison uses the invariant culture and ignores case, and the edited item
            // itself is excluded, so "report" clashes with an existing "Report".
            var findedStorageItem = (from f in FilesList
                where f.Title.Equals(newFileName, StringComparison.InvariantCultureIgnoreCase) && f != storageItem
                select f).FirstOrDefault();

            if (findedStorageItem != null) {
                View.ShowMessageBox(storageItem is FolderItem ? LocaleStrings.Instance.StringErrorFolderExist : LocaleStrings.Instance.StringErrorFileExist);
                return false;
            }

            Logger.Debug("Renaming from DataGrid, Commiting: textBox.Tag - {0}", preTitle);
            // A new folder is given the trimmed name and passed to NewFolderAsync.
            if (preTitle == null) {
                storageItem.Title = newFileName;
                NewFolderAsync(storageItem);
            }
            else if (!preTitle.Equals(storageItem.Title)) {
                // The item keeps its old title here, and the trimmed new name goes to the rename
                // activity.
                storageItem.Title = preTitle?.ToString() ?? "";
                RenameFileAsync(storageItem, newFileName);
            }

            return true;
        }

        private void RenameFileAsync(DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem storageItem, string newName) {
            Logger.Debug("Renaming from DataGrid, Commiting: Creating Rename FA item...");
            // Renames are queued as file activities rather than applied directly.
            var item = new RenameFileActivityItem(storageItem, newName) { Action = FileActivityAction.Rename };

            App.Instance.FileActivityHandler.AddToQueue(item);
        }

        #endregion


        /// <summary>
        /// A null URL does nothing. The built item is wrapped in a one-element object list because
        /// that is the form the open command takes.
        /// </summary>
        public void OpenFileByUrl(string fileUrl, long fileSize) {
            if (fileUrl != null) {
                var storageItem = LoadContentHelper.BuildStorageItem(fileUrl, false, true, false);

                OpenStorageFileCommand.Execute(new StorageItem[] { storageItem }.ToList<object>());
            }
        }

        #region FileActivityHandler

        /// <summary>
        /// Builds a fresh Open activity for an already-downloaded file, reusing its local path and
        /// marking it to open the local copy even offline.
        /// </summary>
        internal void FAOpenDownloadedFileExecute(DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item) {
            var faItem = new DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem(item.StorageItem) {
                Action = FileActivityAction.Open,
                LocalPath = item.LocalPath,
                IsCanStartOffline = true,
                Parameters = new OpenFileParameters() { IsOpenLocalFile = true }
            };
            App.Instance.FileActivityHandler.AddToQueue(faItem);
        }

        #endregion

        /// <summary>
        /// Ignored while IsEditing is set. Folders navigate and are selected in the tree, while
        /// files act on all of SelectedFiles, not only the clicked item.
        /// </summary>
        internal void FileDoubleClickExecute(DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem selectedItem) {
            Logger.Info("IsEditing: {0}, item: {1}", IsEditing, selectedItem);

            if (IsEditing) {
                return;
            }

            if (selectedItem is FolderItem) {
                SelectedFolderChangedExecute(selectedItem);

                SelectFolderInTree(Breadcrumbs.Folders, selectedItem as FolderItem);
            }
            else if (selectedItem != null) {
                if (IsOnline) {
                    var selectedRoot = selectedItem.Root;
                    var currentRoot = CurrentFolder?.Root;
                    bool isCanWrite = IsHasWriteAccess;
                    // Write access comes from the current folder unless the current root has no
                    // storage info, or the clicked item's storage differs from it. In those cases
                    // the selected root's IsCanWrite decides.
                    if (currentRoot?.StorageInfo == null || selectedRoot?.StorageInfo != null && selectedRoot.StorageInfo.Id != currentRoot.StorageInfo.Id) {
                        isCanWrite = selectedRoot?.StorageInfo?.IsCanWrite == true;
                    }

                    // With no read access, or read access without download rights, the file is
                    // only previewed, and only when viewing is supported; otherwise nothing
                    // happens.
                    if (IsHasReadAccess == false || IsHasReadAccess && IsAllowDownload == false) {
                        if ((selectedItem as DorviVio.Windows.FileActivity.ViewModel.Main.FileItem).ViewSupportStatus == ViewSupportStatus.Supported) {
                            PreviewStorageFileCommand.Execute(SelectedFiles);
                        }
                    }
                    else if (!isCanWrite) {
                        // With download rights but no write access, the files are downloaded
                        // instead of opened.
                        DownloadFilesCommand.Execute(SelectedFiles);
                    }
                    else {
                        // A file checked out by someone else is only downloaded, and only after
                        // the user answers Yes.
                        if (selectedItem.IsCheckedOut && !selectedItem.IsCheckedOutByMe) {
                            if (View.ShowMessageBox(string.Format(LocaleStrings.Instance.StringErrorCheckOutAlreadyCheckedOut, selectedItem.CheckOutBy),
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Question) == MessageBoxResult.Yes) {
                                DownloadFilesCommand.Execute(SelectedFiles);
                            }
                        }
                        else if (currentRoot?.StorageInfo?.IsUserBackup != true) {
                            OpenStorageFileCommand.Execute(SelectedFiles);
                        }
                    }
                }
                else {
                    // Offline, every file double-click opens the selection.
                    OpenStorageFileCommand.Execute(SelectedFiles);
                }
            }
        }

        /// <summary>
        /// Acts only when a breadcrumb is set and not already selected.
        /// </summary>
        private void BreadcrumbsCurrentItemChangedExecute() {
            Logger.Info("BreadcrumbsCurrentItem: {0}", BreadcrumbsCurrentItem);

            if (BreadcrumbsCurrentItem != null && !BreadcrumbsCurrentItem.IsFolderSelected) {
                // The root breadcrumb is Breadcrumbs itself. Choosing it switches to searching all
                // drives, makes current-folder search unavailable, deselects the folder and
                // empties the file list.
                if (BreadcrumbsCurrentItem == Breadcrumbs) {
                    SearchMode = SearchMode.SearchAllDrives;
                    GetSearchModeItem(SearchMode.SearchCurrentFolder).IsSelectable = false;
                    IsInsideFolder = false;
                    if (CurrentFolder != null) {
                        CurrentFolder.IsFolderSelected = false;
                    }
                    FilesList.Clear();
                }
                else {
                    SelectedFolderChangedExecute(BreadcrumbsCurrentItem);

                    SelectFolderInTree(Breadcrumbs.Folders, BreadcrumbsCurrentItem);
                }
            }
        }

        /// <summary>
        /// Walks down the tree by path prefix, marking each ancestor selected on the way. For a
        /// target "A/B/C", "A" and "A/B" are marked before "A/B/C" matches. The match is exact and
        /// case-sensitive, and ancestors stay marked even if no match is found deeper down.
        /// </summary>
        private bool SelectFolderInTree(IList<FolderItem> foldersTree, FolderItem folderItem) {
            bool result = false;
            string folderItemFullPathWithTitle = folderItem.FullPathWithTitle;

            foreach (var sub in foldersTree) {
                if (sub.FullPathWithTitle.Equals(folderItemFullPathWithTitle)) {
                    sub.IsFolderSelected = true;
                    result = true;

                    break;
                }
                else if (sub.Folders.Count > 0 && folderItemFullPathWithTitle.StartsWith($"{sub.FullPathWithTitle}/")) {
                    sub.IsFolderSelected = true;

                    result = SelectFolderInTree(sub.Folders, folderItem);
                    if (result) {
                        break;
                    }
                }
            }

            return result;
        }

        private void FileActivityHandler_TaskAdded(IEnumerable<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem> items) {
            if (IsOnline) {
                // The query is lazy, so foreach, Count and the deferred First each run it again,
                // and First runs later on the dispatcher.
                var _items = items.Where(t => t.IsSyncAction == false);

                foreach (var item in _items) {
                    TaskQueueAddItem(item);
                }

                // Only the first non-sync item updates the taskbar.
                if (_items.Count() > 0) {
                    Application.Current.Dispatcher.InvokeAsync((Action)(() => {
                        UpdateTaskbarItem(_items.First(), FileActivityTaskChange.Added);
                    }));
                }
            }
        }

        /// <summary>
        /// Insertion at index 0 keeps the newest task on top and is queued to the UI thread, while
        /// the property subscription happens immediately on the calling thread.
        /// </summary>
        private void TaskQueueAddItem(DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item) {
            Application.Current.Dispatcher.InvokeAsync(() => {
                TasksQueue.Insert(0, item);
            });

            if (item is INotifyPropertyChanged notifyItem) {
                notifyItem.PropertyChanged += FileActivityItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Offline tasks are added when they start rather than when queued, skipping sync actions
        /// and items already listed.
        /// </summary>
        private void FileActivityHandler_TaskStarted(DorviVio.Windows.FileActivity.Tasks.FileActivityTask faItem) {
            if (!IsOnline && !TasksQueue.Contains(faItem.Item) && !faItem.Item.IsSyncAction) {
                TaskQueueAddItem(faItem.Item);
            }
        }

        /// <summary>
        /// Only Status and ProgressPercent changes refresh the taskbar, and that refresh is
        /// marshalled to the UI thread.
        /// </summary>
        private void FileActivityItem_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var item = sender as DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem;
            if ("Status".Equals(e.PropertyName) || "ProgressPercent".Equals(e.PropertyName)) {
                Application.Current.Dispatcher.InvokeAsync((Action)(() => {
                    UpdateTaskbarItem(item, FileActivityTaskChange.UpdateProgress);
                }));
            }
        }

        /// <summary>
        /// Sends a single item through the same removal path as the handler's event.
        /// </summary>
        private void TaskQueueRemoveItem(DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem item) {
            FileActivityHandler_TaskRemoved(new DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem[] { item });
        }

        /// <summary>
        /// Only non-null items that are already in TasksQueue are processed. Removal uses a
        /// blocking Invoke, unlike the asynchronous insert. If there is no Application, that call
        /// is skipped, but the taskbar update and the unsubscribe still run.
        /// </summary>
        private void FileActivityHandler_TaskRemoved(IEnumerable<DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem> items) {
            foreach (var item in items) {
                if (item != null && TasksQueue.Contains(item)) {
                    Application.Current?.Dispatcher.Invoke(() => {
                        return TasksQueue.Remove(item);
                    });

                    UpdateTaskbarItem(item, FileActivityTaskChange.Removed);

                    if (item is INotifyPropertyChanged notifyItem) {
                        notifyItem.PropertyChanged -= FileActivityItem_PropertyChanged;
                    }
                }
            }
        }
    }
}
