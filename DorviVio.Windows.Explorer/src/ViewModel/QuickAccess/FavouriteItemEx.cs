/*
 * Wraps a favourite record for display. The constructor copies the source item's fields into a new
 * instance and, when given a storage item, takes its preview and shared state. It then starts
 * resolving an icon. Title, Drive and Modified read straight through to the base fields.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FavouriteItemEx : FavoriteItem
    { 
        #region Public Properties

        public bool IsSelected { get; set; }

        public bool IsShared { get; set; }

        public bool IsSharedAsDrive { get; set; }

        public bool IsCheckedOut { get; set; }

        public string Title
        {
            get { return Name; }
        }

        public string Drive
        {
            // Null when DriveInfo is null.
            get { return DriveInfo?.Name; }
        }

        public DateTime Modified
        {
            get { return this.ItemModifiedDate; }
        }

        public IconInfo Icon { get; set; }

        /// <summary>
        /// Set only in the constructor, and only when a storage item is passed.
        /// </summary>
        public StoragePreviewImage PreviewImage { get; private set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Folders get a fixed glyph code without any lookup. Files get an icon looked up by Title,
        /// which is the item's Name.
        /// </summary>
        protected virtual async Task UpdateFileIcon()
        {
            if (IsFolder)
                Icon = new IconInfo { Code = '\uF114' };
            else
                Icon = await FileItem.GetFileIcon(Title);
        }

        #endregion

        public FavouriteItemEx(FavoriteItem item, [Optional] StorageItem sItem)
        {
            CreatedAt = item.CreatedAt;
            DriveInfo = item.DriveInfo;
            FavoriteId = item.FavoriteId;
            FileName = item.FileName;
            FolderId = item.FolderId;
            IsFolder = item.IsFolder;
            IsSelected = false;
            IsStorage = item.IsStorage;
            ItemModifiedDate = item.ItemModifiedDate;
            Location = item.Location;
            Name = item.Name;
            Size = item.Size;
            Tags = item.Tags;
            UpdatedAt = item.UpdatedAt;
            URL = item.URL;

            // Without a storage item, PreviewImage stays null and IsShared keeps its default of
            // false.
            if (sItem != null)
            {
                PreviewImage = new StoragePreviewImage(sItem);
                IsShared = sItem.IsShared;
            }

            // Not awaited, so the constructor returns before a file's icon is assigned, and errors
            // from the lookup go unobserved here.
            UpdateFileIcon();
        }
    }
}
