/*
 * Groups several storage items into one file activity item, giving them a joined title and a
 * summed size.
 */
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class MultiItemsFileActivityItem : FileActivityItem
    {
        public MultiItemsFileActivityItem(List<Main.StorageItem> storageItems) : base()
        {
            StorageItems = storageItems;
        }

        #region Properties

        public List<Main.StorageItem> StorageItems { get; set; }

        #endregion

        #region Methods
        public string GetStorageItemsTitle()
        {
            // Titles are joined with a comma and a space, so items "a" and "b" give "a, b"; an
            // empty list gives an empty string.
            return string.Join(", ", StorageItems.ConvertAll(f => f.Title));
        }

        public long GetStorageItemsTotalSize()
        {
            // Adds up the item sizes; an empty list gives 0.
            return StorageItems.Sum(f => f.Size);
        }
        #endregion
    }
}
