/*
 * Holds the private get/set layer of FavouritesUCState: each property stores or returns a backing
 * field, and each Get/Set method pair forwards to one of those properties. The setters only
 * assign, with no checks, events or side effects. GetListModeFiles and GetIconsModeFiles hand out
 * FavouritesFiles only while IsListMode or IsIconsMode is true, and return null otherwise.
 * SortingModeChangedCallback is the one public entry; it turns a column's sort member path and
 * direction into FilesSortMode.Type and FilesSortMode.SortDirection. The ICommand fields declared
 * at the end back the command properties here.
 */
using DorviVio.Windows.Explorer.ViewModel.Main;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    public partial class FavouritesUCState
    {
        #region View config

        /// <summary>
        /// Three-state flag: true, false and null are all stored unchanged in
        /// allFilesAndFoldersSelectedValue.
        /// </summary>
        private bool? isAllFilesAndFoldersSelected
        {
            get { return allFilesAndFoldersSelectedValue; }
            set { allFilesAndFoldersSelectedValue = value; }
        }

        /// <summary>
        /// Plain pass-through to isSelectionPending; reading or writing it has no other effect.
        /// </summary>
        private bool IsSelectionEnabled
        {
            get { return isSelectionPending; }
            set { isSelectionPending = value; }
        }

        #endregion


        #region View config
        /// <summary>
        /// Setting this only stores the value in filesViewModeValue; nothing here redraws or
        /// reloads the view.
        /// </summary>
        private FilesViewMode ViewMode
        {
            get { return filesViewModeValue; }
            set { filesViewModeValue = value; }
        }

        /// <summary>
        /// Like ViewMode, the setter only stores into filesSortModeValue and does not re-sort
        /// anything by itself.
        /// </summary>
        private FilesSortMode SortMode
        {
            get { return filesSortModeValue; }
            set { filesSortModeValue = value; }
        }

        /// <summary>
        /// Method form of ViewMode, so the property and the Get/Set pair read and write the same
        /// field.
        /// </summary>
        private FilesViewMode GetViewMode()
        {
            return ViewMode;
        }

        private void SetViewMode(FilesViewMode value)
        {
            ViewMode = value;
        }

        private FilesSortMode GetSortMode()
        {
            return SortMode;
        }

        private void SetSortMode(FilesSortMode value)
        {
            SortMode = value;
        }
        #endregion


        #region Property Details
        /// <summary>
        /// The setter replaces the reference held in favouriteFileItems, so a caller still holding
        /// the old collection keeps seeing the old items.
        /// </summary>
        private ObservableCollection<FavouriteItemEx> FavouriteItems
        {
            get { return favouriteFileItems; }
            set { favouriteFileItems = value; }
        }

        private ObservableCollection<FavouriteItemEx> GetFavouriteItems()
        {
            return FavouriteItems;
        }

        private void SetFavouriteItems(ObservableCollection<FavouriteItemEx> value)
        {
            FavouriteItems = value;
        }

        /// <summary>
        /// Returns null rather than an empty collection when list mode is off. For example, with
        /// IsListMode false and IsIconsMode true, only GetIconsModeFiles yields FavouritesFiles.
        /// </summary>
        private ObservableCollection<FavouriteItemEx> GetListModeFiles()
        {
            if (!IsListMode)
                return null;
            return FavouritesFiles;
        }

        /// <summary>
        /// Mirror of GetListModeFiles: it gives null unless IsIconsMode is true.
        /// </summary>
        private ObservableCollection<FavouriteItemEx> GetIconsModeFiles()
        {
            if (!IsIconsMode)
                return null;
            return FavouritesFiles;
        }

        #endregion

        #region File List
        /// <summary>
        /// Typed as IList&lt;object&gt; so selected elements of any type fit; the setter keeps the
        /// passed list reference, not a copy.
        /// </summary>
        private IList<object> SelectedItems
        {
            get { return selectedFileList; }
            set { selectedFileList = value; }
        }

        private object SelectedItem
        {
            get { return selectedFileValue; }
            set { selectedFileValue = value; }
        }

        private bool IsDetailsVisible
        {
            get { return detailsVisibleValue; }
            set { detailsVisibleValue = value; }
        }

        /// <summary>
        /// Plain pass-through to isViewInitialized; nothing else is updated.
        /// </summary>
        private bool IsPreviewVisible
        {
            get { return isViewInitialized; }
            set { isViewInitialized = value; }
        }

        private IList<object> GetSelectedItems()
        {
            return SelectedItems;
        }

        private void SetSelectedItems(IList<object> value)
        {
            SelectedItems = value;
        }

        private object GetSelectedItem()
        {
            return SelectedItem;
        }

        private void SetSelectedItem(object value)
        {
            SelectedItem = value;
        }
        #endregion

        #region buttons


        /// <summary>
        /// Plain pass-through to dragEnabledValue.
        /// </summary>
        private bool IsDragEnabled
        {
            get { return dragEnabledValue; }
            set { dragEnabledValue = value; }
        }


        #region Collection View Commands

        /// <summary>
        /// Each command property below reads and writes exactly the ICommand field named in its own
        /// accessors, declared at the end of this file.
        /// </summary>
        private ICommand ShowListCommand
        {
            get { return fileDoubleClickCommand; }
            set { fileDoubleClickCommand = value; }
        }

        private ICommand ShowIconsCommand
        {
            get { return selectedFilesChangedCommand; }
            set { selectedFilesChangedCommand = value; }
        }

        private ICommand SortByNameCommand
        {
            get { return selectedFileChangedCommand; }
            set { selectedFileChangedCommand = value; }
        }

        private ICommand SortByModifiedCommand
        {
            get { return changeViewModeCommand; }
            set { changeViewModeCommand = value; }
        }

        private ICommand SortAscendingCommand
        {
            get { return changeSortModeCommand; }
            set { changeSortModeCommand = value; }
        }

        private ICommand SortDescendingCommand
        {
            get { return openFileLocationCommand; }
            set { openFileLocationCommand = value; }
        }

        private ICommand SelectAllCommand
        {
            get { return deleteFavouriteItemsCommand; }
            set { deleteFavouriteItemsCommand = value; }
        }

        private ICommand ClearSelectionCommand
        {
            get { return clearSelectionCommandValue; }
            set { clearSelectionCommandValue = value; }
        }

        private ICommand RemoveFavouriteCommand
        {
            get { return removeFavouriteCommandValue; }
            set { removeFavouriteCommandValue = value; }
        }

        /// <summary>
        /// These Get/Set methods only forward to the command properties. SortDescendingCommand and
        /// SelectAllCommand have getters here but no setter methods.
        /// </summary>
        private ICommand GetShowListCommand()
        {
            return ShowListCommand;
        }

        private void SetShowListCommand(ICommand value)
        {
            ShowListCommand = value;
        }

        private ICommand GetShowIconsCommand()
        {
            return ShowIconsCommand;
        }

        private void SetShowIconsCommand(ICommand value)
        {
            ShowIconsCommand = value;
        }

        private ICommand GetSortByNameCommand()
        {
            return SortByNameCommand;
        }

        private void SetSortByNameCommand(ICommand value)
        {
            SortByNameCommand = value;
        }

        private ICommand GetSortByModifiedCommand()
        {
            return SortByModifiedCommand;
        }

        private void SetSortByModifiedCommand(ICommand value)
        {
            SortByModifiedCommand = value;
        }

        private ICommand GetSortAscendingCommand()
        {
            return SortAscendingCommand;
        }

        private void SetSortAscendingCommand(ICommand value)
        {
            SortAscendingCommand = value;
        }

        private ICommand GetSortDescendingCommand()
        {
            return SortDescendingCommand;
        }

        private ICommand GetSelectAllCommand()
        {
            return SelectAllCommand;
        }

        private ICommand GetClearSelectionCommand()
        {
            return ClearSelectionCommand;
        }

        private void SetClearSelectionCommand(ICommand value)
        {
            ClearSelectionCommand = value;
        }

        private ICommand GetRemoveFavouriteCommand()
        {
            return RemoveFavouriteCommand;
        }

        private void SetRemoveFavouriteCommand(ICommand value)
        {
            RemoveFavouriteCommand = value;
        }


        #endregion
        #endregion


        #region Sort
        /// <summary>
        /// Updates the sort mode from the provided sort member path.
        /// </summary>
        /// <param name="sortMemberPath">Sort member path for the sort.</param>
        /// <param name="sortDirection">Sort direction for the sort.</param>
        public void SortingModeChangedCallback(string sortMemberPath, ListSortDirection? sortDirection)
        {
            // A null or empty path skips the type update, but the direction assignment below still
            // runs.
            if (!string.IsNullOrEmpty(sortMemberPath))
            {
                // string.Equals here is ordinal and case-sensitive, so "Title" selects ByName,
                // while "title" or an unrecognised path such as "Size" leaves Type as it was.
                if ("Title".Equals(sortMemberPath))
                    FilesSortMode.Type = FilesSortModeType.ByName;
                else if ("Modified".Equals(sortMemberPath))
                    FilesSortMode.Type = FilesSortModeType.ByModified;
            }
            // Runs on every call, so a null direction is stored as null. For example, ("Modified",
            // Descending) sets ByModified and then Descending, while (null, Ascending) changes
            // only the direction.
            FilesSortMode.SortDirection = sortDirection;
        }


        #endregion


        // Backing members the pieces of this class read and write (declared nowhere else).
        private ICommand changeSortModeCommand;
        /// <summary>
        /// Backing fields for the command properties above; each stays null until it is assigned
        /// through its property or Set method.
        /// </summary>
        private ICommand changeViewModeCommand;
        private ICommand clearSelectionCommandValue;
        private ICommand deleteFavouriteItemsCommand;
        private ICommand fileDoubleClickCommand;
        private ICommand openFileLocationCommand;
        private ICommand removeFavouriteCommandValue;
        private ICommand selectedFileChangedCommand;
        private ICommand selectedFilesChangedCommand;
    }
}
