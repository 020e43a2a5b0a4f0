/*
 * Holds the main window's folder and selection state for binding: the shown folder, the selected
 * items, the breadcrumb position, the side panel states and the commands the view invokes. Setting
 * CurrentFolder clears the selection and the file list before switching. It then either moves the
 * breadcrumb marker or resets the breadcrumb root. SelectedFiles refuses any selection that
 * includes a drive and keeps the old one. ConflictsCount shares the two open commands with the
 * rest of the class, removing them while conflicts exist and restoring them when none remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Explorer.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.Explorer.ViewModel.RecycleBin;
using DorviVio.Windows.Explorer.ViewModel.SharedFiles;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync;
using GongSolutions.Wpf.DragDrop;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.WindowsAPICodePack.Dialogs;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;
using GalsaRio.PostSharp.Aspects;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel, IWaitableViewModel, IDropTarget, IIsOnlineProvider, IMainWindowState, ISortableViewModel
    {
        /// <summary>
        /// Backs the list view of the current folder: FilesList in list mode, else null.
        /// </summary>
        public ObservableCollection<StorageItem> FilesListLV => GetListModeFiles();

        /// <summary>
        /// Backs the icon view of the current folder: FilesList in icons mode, else null.
        /// </summary>
        public ObservableCollection<StorageItem> FilesListIV => GetIconsModeFiles();

        /// <summary>
        /// Starts as an empty list, so SelectedFiles returns a usable list before any selection is
        /// assigned.
        /// </summary>
        private IList<object> _selectedFiles = new List<object>();

        public IList<object> SelectedFiles
        {
            get => _selectedFiles;
            set
            {
                // A null value passes this check and is stored. Every element is cast to
                // StorageItem, so a list holding any other type throws here. A drive RootItem
                // anywhere in the list rejects the whole assignment, and the previous selection
                // stays.
                if (value is not null && value.Cast<StorageItem>().Any(item => item is RootItem { IsDrive: true }))
                {
                    View.ShowMessageBox(
                        $"Error!{Environment.NewLine}{Environment.NewLine}A drive cannot be a part of a selection!",
                        "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    _selectedFiles = value;
                }
            }
        }

        public IList<object> ItemsToSelect { get; set; } = new List<object>();
        public object SelectedFile { get; set; }

        [ImplicitTransaction(UiThread.Dispatcher, Transactional.No)]
        public FolderItem CurrentFolder
        {
            get => CurrentFolderTracked; set
            {
                // Clearing comes before the switch, so no items or selection from the previous
                // folder remain once the new folder is set.
                SelectedFiles?.Clear();
                FilesList?.Clear();
                CurrentFolderTracked = value;
                // The test is a substring match on paths. With Breadcrumbs at C:\Data, opening
                // C:\Data\Reports only moves BreadcrumbsCurrentItem, while opening D:\X replaces
                // Breadcrumbs with the root of D:\X. The new value must be non-null because its
                // FullPath is read here.
                if (Breadcrumbs != null && CurrentFolderTracked.FullPath.Contains(
                    Breadcrumbs.FullPath)) BreadcrumbsCurrentItem = CurrentFolderTracked;
                else Breadcrumbs = CurrentFolderTracked.Root;
            }
        }

        /// <summary>
        /// SelectedFolder in the BreadCrumbs
        /// </summary>
        private FolderItem _breadCrumbs;

        public FolderItem Breadcrumbs
        {
            get => _breadCrumbs;
            set
            {
                _breadCrumbs = value;
            }
        }

        public FolderItem BreadcrumbsCurrentItem { get; set; }

        public SharedFilesUCState SharedFilesState { get; set; }
        public FavouritesUCState FavouritesState { get; set; }
        public HistoryUCState HistoryState { get; set; }
        public WatchesUCState WatchesState { get; set; }
        public CheckedOutFilesUCState CheckedOutState { get; set; }
        public RecycleBinUCState RecycleBinState { get; set; }

        /// <summary>
        /// The clipboard is the program's one, which ClipboardHandler keeps for the life of the
        /// program, so it raises no change notification of its own.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification] public ClipboardItem Clipboard => GetClipboardItem();

        public ObservableCollection<FileActivityItem> TasksQueue { get; set; } = new();

        public StatusInfo StatusInfo { get; set; }

        private int ItemCount;

        public int ConflictsCount
        {
            get { return ItemCount; }
            private set
            {
                ItemCount = value;

                // Both commands change together. With 3 conflicts both become null, so bound
                // double-clicks and opens do nothing. Going back to 0 creates fresh RelayCommands.
                // If only one of the two is null, neither branch changes anything.
                if (ItemCount > 0)
                {
                    if (FAOpenDownloadedFileCommand is not null && FileMouseLeftDoubleClickCommand is not null)
                    {
                        FAOpenDownloadedFileCommand = null;
                        FileMouseLeftDoubleClickCommand = null;
                    }
                }
                else
                {
                    if (FAOpenDownloadedFileCommand is null && FileMouseLeftDoubleClickCommand
                            is null)
                    {
                        FAOpenDownloadedFileCommand = new RelayCommand<FileActivityItem>(FAOpenDownloadedFileExecute);
                        FileMouseLeftDoubleClickCommand = new RelayCommand<StorageItem>(FileDoubleClickExecute);
                    }
                }
            }
        }

        public ObservableCollection<HistoryItem> HistoryItems { get; set; }

        public string SearchText { get; set; }

        public TaskbarItem TaskbarItem { get; set; }

        public MainWindowDebugState Debug => GetDebugState();

        [DoNotNotify]
        [IgnoreAutoChangeNotification] public string WindowTitle { get; }

        /// <summary>
        /// The private setters mean only this class assigns these commands. The first two are
        /// toggled between null and new instances by ConflictsCount.
        /// </summary>
        public ICommand FAOpenDownloadedFileCommand { get; private set; }
        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }
        public ICommand SelectedFolderChanged { get; private set; }
        public ICommand SelectedFilesChanged { get; private set; }
        public ICommand SelectedFileChangedCommand { get; private set; }
        public ICommand BeginningEditCommand { get; private set; }
        public ICommand RenameFileEnding { get; private set; }
        public ICommand EnterKeyCommand { get; private set; }
        public ICommand DeleteFilesCommand { get; private set; }
        public ICommand BreadCrumbsFocusCommand { get; private set; }
        public ICommand WebEditStorageFileCommand { get; private set; }
    }
}
