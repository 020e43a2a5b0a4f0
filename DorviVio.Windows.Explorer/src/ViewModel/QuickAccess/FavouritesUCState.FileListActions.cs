/*
 * Keeps the favourites file list for this view model in step with the view and with favourite
 * updates. SetFiles and ClearFiles replace the whole collection, and
 * UpdateFavouritesItemMessageHandler adds or removes single entries on the UI dispatcher. The
 * selection handlers copy the view's selection into SelectedFiles, SelectedFile and the
 * IsAny/IsSingle/IsAll flags. Changing the view mode saves and then restores that selection, while
 * changing the sort mode replaces FilesSortMode with a new object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalsaRio.Common;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    public partial class FavouritesUCState :INotifyPropertyChanged
    {
        #region Messaging
        private void Unloaded(object parameter)
        {
            try
            {
                // Stops this instance from receiving UpdateFavouritesItemMessage once the view is
                // unloaded.
                _messenger.Unregister<UpdateFavouritesItemMessage>(this, UpdateFavouritesItemMessageHandler);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void UpdateFavouritesItemMessageHandler(UpdateFavouritesItemMessage message)
        {
            try
            {
                var m = message;
                if (!string.IsNullOrEmpty(m.FavouriteItem?.URL))
                {
                    // Entries are matched only by URL.
                    var favItem = FavouritesFiles.FirstOrDefault(f => f.URL.Equals(m.FavouriteItem.URL));
                    // A FavoriteId of 0 means the item is no longer a favourite, so an existing
                    // entry is removed. A positive id with no existing entry adds one. Other
                    // combinations leave the list unchanged, which avoids duplicates.
                    if (favItem != null && m.FavouriteItem.FavoriteId == 0)
                    {
                        // The collection is changed through the application dispatcher because the
                        // message may arrive off the UI thread.
                        Application.Current.Dispatcher.InvokeAsync(() => { FavouritesFiles.Remove(favItem); });
                    }

                    if (favItem == null && m.FavouriteItem.FavoriteId > 0)
                    {
                        Application.Current.Dispatcher.InvokeAsync(() => { FavouritesFiles.Add(m.FavouriteItem); });
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        #endregion

        public void ClearFiles()
        {
            FavouritesFiles = new System.Collections.ObjectModel.ObservableCollection<FavouriteItemEx>();
            // Assigns a fresh FilesSortMode with the same type and direction, so the property is
            // set again even though its values are unchanged.
            this.FilesSortMode = new  FilesSortMode() { Type = this.FilesSortMode.Type, SortDirection = this.FilesSortMode.SortDirection };
        }

        public void SetFiles(IEnumerable<FavouriteItemEx> files)
        {
            FavouritesFiles = new System.Collections.ObjectModel.ObservableCollection<FavouriteItemEx>(files);

            // A setting such as "JPG;png;" becomes [".jpg", ".png"]. A null setting gives an empty
            // list, so no thumbnails are shown.
            var thumbnailExtensions = (GalsaRio.Common.Config.SettingsBase<Common.Config.Configuration>.Instance.UserSettings.ThumbnailSupportedExtensions ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .ToList()
                .ConvertAll(e => $".{e.ToLower()}");

            foreach (var fav in FavouritesFiles)
            {
                // Selection is cleared on every newly loaded item.
                fav.IsSelected = false;
                if (thumbnailExtensions.Contains(Path.GetExtension(fav.Title).ToLower()))
                    fav.PreviewImage?.ShowThumbnail();
            }


            this.FilesSortMode = new FilesSortMode() { Type = this.FilesSortMode.Type, SortDirection = this.FilesSortMode.SortDirection };
        }

        protected virtual void FileDoubleClickExecute(FavouriteItemEx selectedItem)
        {
            // A file is opened through the parent by URL and size. A folder is handed to the
            // open-location command instead.
            if (!selectedItem.IsFolder)
                this.ParentViewModel?.OpenFileByUrl(selectedItem.URL, selectedItem.Size);
            else
                this.OpenFileLocationCommand?.Execute(selectedItem);
        }

        protected virtual void SelectedFileChanged(object oSelectedItem)
        {
            SelectedFile = oSelectedItem as FavouriteItemEx;
        }

        protected virtual void SelectedFilesChangedExecute(object oSelectedItems)
        {
            if (oSelectedItems is IList<object> selectedItems)
            {
                try
                {
                    // The flag is true while the selection properties are being updated. The
                    // finally block clears it even if a setter throws.
                    this.isSelectedFilesChangedProcessing = true;
                    SelectedFiles = selectedItems;

                    IsAnyFileSelected = selectedItems.Count() > 0;
                    IsSingleFileSelected = selectedItems.Count() == 1;
                    // Tri-state result: all items selected gives true, none gives false, and a
                    // partial selection gives null. For example, 3 of 5 selected gives null, and
                    // an empty list with nothing selected gives false.
                    IsAllFilesAndFoldersSelected = selectedItems.Count > 0 && selectedItems.Count == FavouritesFiles.Count
                        ? true
                        : (selectedItems.Count == 0
                            ? false
                            : (bool?)null);
                }
                finally
                {
                    this.isSelectedFilesChangedProcessing = false;
                }
            }
        }

        [Log(AttributeExclude = true)]
        private void ChangeFilesViewMode(FilesViewMode mode)
        {
            // Selection is captured before the mode switch so it can be reapplied afterwards.
            var selectedItems = SelectedFiles;
            var lastSelectedItem = SelectedFile;

            try
            {
                FilesViewMode = mode;
            }
            finally
            {
                // Each item's IsSelected is set from whether it was in the saved selection.
                this.FavouritesFiles.ToList().ForEach(f => f.IsSelected = selectedItems.Contains(f));
                // The last selected item is kept only if it is still marked selected.
                SelectedFile = (lastSelectedItem as FavouriteItemEx)?.IsSelected == true ? lastSelectedItem : null;
            }
        }

        private void ChangeFilesSortMode(object modeValue)
        {
            // Only a sort type or a sort direction is accepted; any other value is ignored.
            if (modeValue is FilesSortModeType)
            {
                FilesSortMode = new FilesSortMode() { Type = (FilesSortModeType)modeValue, SortDirection = this.FilesSortMode.SortDirection };
            }
            else if (modeValue is ListSortDirection)
            {
                FilesSortMode = new FilesSortMode() { Type = this.FilesSortMode.Type, SortDirection = (ListSortDirection)modeValue };
            }
        }
    }
}
