/*
 * Holds the state behind a view of checked-out files: the item collection, the current view and
 * sort modes, selection flags and the commands the view binds to. The constructor wires commands
 * to handlers that update the selection flags and modes; the file actions come from the parent
 * window state rather than being implemented here. SetFiles and ClearFiles replace the whole
 * collection and swap in a fresh sort-mode instance carrying the same values. The list and icon
 * projections expose the same collection, but each does so only while its view mode is active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.UI.Support;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalsaRio.PostSharp;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    [NotifyPropertyChangedAttribute]
    [AddINotifyPropertyChangedInterface]
    public class CheckedOutFilesUCState
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Three states: true when every item is selected, false when none is, and null for a
        /// partial selection.
        /// </summary>
        private bool? isAllFilesAndFoldersSelected = false;

        public bool IsLoading { get; set; }
        public bool IsNotLoading => !IsLoading;

        public FilesViewMode FilesViewMode { get; private set; }
        public FilesSortMode FilesSortMode { get; private set; }

        public ObservableCollection<CheckedOutItemEx> CheckedOutFiles { get; set; }

        /// <summary>
        /// Returns null unless list mode is active, so only the projection matching the current
        /// mode carries items; the icon projection below works the same way.
        /// </summary>
        public ObservableCollection<CheckedOutItemEx> CheckedOutFilesLV => IsListMode ? CheckedOutFiles : null;
        public ObservableCollection<CheckedOutItemEx> CheckedOutFilesIV => IsIconsMode ? CheckedOutFiles : null;

        public IList<object> SelectedFiles { get; set; }
        public object SelectedFile { get; set; }
        public bool IsListMode => FilesViewMode.Type == FilesViewModeType.List;
        public bool IsIconsMode => FilesViewMode.Type == FilesViewModeType.Icons;
        public bool IsOnline { get; set; }
        public bool IsAnyFileSelected { get; set; }
        public bool IsSingleFileSelected { get; set; }
        public bool? IsAllFilesAndFoldersSelected
        {
            get => isAllFilesAndFoldersSelected;
            // The log call records the value held before this assignment. A null assigned while no
            // selection change is being processed is stored as true; during
            // SelectedFilesChangedExecute a null is kept so that a partial selection can be shown.
            set
            {
                Logger.Info("isAllFilesAndFoldersSelected: {0}, isSelectedFilesChangedProcessing: {1}", isAllFilesAndFoldersSelected, isSelectedFilesChangedProcessing);
                isAllFilesAndFoldersSelected = !value.HasValue && !isSelectedFilesChangedProcessing ? true : value;
            }
        }

        public ICommand FileMouseLeftDoubleClickCommand { get; private set; }
        public ICommand SelectedFilesChangedCommand { get; protected set; }
        public ICommand SelectedFileChangedCommand { get; protected set; }

        public ICommand ChangeFilesViewModeCommand { get; private set; }
        public ICommand ChangeFilesSortModeCommand { get; private set; }

        public ICommand OpenFileLocationCommand { get;  }
        public ICommand UndoCheckOutFileCommand { get;  }
        public ICommand CheckInFileCommand { get; }


        protected IMainWindowState ParentViewModel;

        /// <summary>
        /// True only while SelectedFilesChangedExecute runs; the IsAllFilesAndFoldersSelected
        /// setter reads it to decide whether a null is kept.
        /// </summary>
        protected bool isSelectedFilesChangedProcessing;

        public CheckedOutFilesUCState(IMainWindowState parentViewModel)
        {
            ParentViewModel = parentViewModel;
            
            SelectedFiles = new List<object>();

            FilesViewMode = FilesViewMode.ListMode;
            FilesSortMode = new FilesSortMode();

            CheckedOutFiles = new ObservableCollection<CheckedOutItemEx>();

            FileMouseLeftDoubleClickCommand = new RelayCommand<CheckedOutItemEx>(FileDoubleClickExecute);

            SelectedFilesChangedCommand = new DelegateCommand(SelectedFilesChangedExecute);
            SelectedFileChangedCommand = new DelegateCommand(SelectedFileChanged);

            ChangeFilesViewModeCommand = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
            ChangeFilesSortModeCommand = new DelegateCommand(ChangeFilesSortMode);

            // Stays null when there is no parent; the two commands below are set only when the
            // parent is a MainWindowState, and are null otherwise.
            OpenFileLocationCommand = parentViewModel?.OpenFileLocationCommand;

            var props = parentViewModel as MainWindowState;
            UndoCheckOutFileCommand = props?.UndoCheckOutFileCommand;
            CheckInFileCommand = props?.CheckInFileCommand;
        }

        /// <summary>
        /// Any exception raised while resetting is caught and discarded, so a failure leaves the
        /// previous values in place without notice.
        /// </summary>
        public void ClearFiles()
        {
            try
            {
                CheckedOutFiles = new ObservableCollection<CheckedOutItemEx>();
                // Builds a new instance with the same type and direction, so the property holds a
                // new reference even though the sort settings do not change.
                FilesSortMode = new FilesSortMode
                {
                    Type = FilesSortMode.Type,
                    SortDirection = FilesSortMode.SortDirection
                };
            }
            catch (Exception ex)
            {
            }
        }

        public void SetFiles(IEnumerable<CheckedOutItemEx> files)
        {
            CheckedOutFiles = new ObservableCollection<CheckedOutItemEx>(files);
            FilesSortMode = new FilesSortMode
            {
                Type = FilesSortMode.Type,
                SortDirection = FilesSortMode.SortDirection
            };
        }

        protected virtual void FileDoubleClickExecute(CheckedOutItemEx selectedItem)
        {
            OpenFileLocationCommand?.Execute(selectedItem);
        }

        protected virtual void SelectedFileChanged(object oSelectedItem)
        {
            SelectedFile = oSelectedItem;
        }


        protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
        {
            // Raised before IsAllFilesAndFoldersSelected is assigned, so that a partial selection
            // stays null instead of becoming true; the finally block clears it even if an
            // exception is thrown.
            isSelectedFilesChangedProcessing = true;
            try
            {
                // An argument that is not an IList<object> leaves every selection property
                // unchanged.
                if (oSelectedItems is IList<object> selectedItems)
                {
                    SelectedFiles = selectedItems;
                    IsAnyFileSelected = selectedItems.Count() > 0;
                    IsSingleFileSelected = selectedItems.Count() == 1;
                    // With 5 files: 5 selected gives true, 3 selected gives null and 0 selected
                    // gives false. When the collection is empty and nothing is selected, the
                    // result is false.
                    IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == CheckedOutFiles.Count ? true : (selectedItems.Count == 0 ? false : (bool?)null);
                }
            }
            finally
            {
                isSelectedFilesChangedProcessing = false;
            }
        }
        private void ChangeFilesViewMode(FilesViewMode mode)
        {
            // The selection is captured before the mode changes. Afterwards, each item's
            // IsSelected is set from membership in that captured list.
            var selectedItems = SelectedFiles;
            var oSelectedItem = SelectedFile;
            try
            {
                FilesViewMode = mode;
            }
            finally
            {
                CheckedOutFiles.ToList().ForEach(f => f.IsSelected = selectedItems.Contains(f));
                // The previous single selection is kept only if it is a FavouriteItemEx that is
                // still selected; any other value, including an item of a different type, clears
                // SelectedFile.
                SelectedFile = ((oSelectedItem as FavouriteItemEx)?.IsSelected ?? false) ? oSelectedItem : null;
            }
        }
        private void ChangeFilesSortMode(object modeValue)
        {
            // A FilesSortModeType changes the sort key and keeps the direction, and a
            // ListSortDirection changes the direction and keeps the key. Any other value is
            // ignored.
            if (modeValue is FilesSortModeType novaValue)
            {
                FilesSortMode = new FilesSortMode
                {
                    Type = novaValue,
                    SortDirection = FilesSortMode.SortDirection
                };

                return;
            }

            if (modeValue is ListSortDirection noSortDirection)
            {
                FilesSortMode = new FilesSortMode
                {
                    Type = FilesSortMode.Type,
                    SortDirection = noSortDirection
                };

                return;
            }
        }

        /// <summary>
        /// Unlike the other sort changes, this one mutates the existing FilesSortMode instead of
        /// replacing it. A path other than Title or Modified, or an empty path, leaves the key
        /// unchanged, but the direction is always overwritten, even with null.
        /// </summary>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            if (!string.IsNullOrEmpty(sortMemberPath))
            {
                if ("Title".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = FilesSortModeType.ByName;
                }
                else if ("Modified".Equals(sortMemberPath))
                {
                    FilesSortMode.Type = FilesSortModeType.ByModified;
                }
            }
            FilesSortMode.SortDirection = sortDirection;
        }
    }
}
