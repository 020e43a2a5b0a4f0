/*
 * A file activity item over a list of storage items, with property change notification woven in by
 * its attributes.
 */
using System.Collections.Generic;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class MultiFileFileActivityItem : FileActivityItem
    {
        private List<StorageItem> files;
        public List<StorageItem> Files => files;

        public MultiFileFileActivityItem() : base()
        {
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy; the parameterless constructor leaves
        /// Files null.
        /// </summary>
        public MultiFileFileActivityItem(List<StorageItem> files) : this()
        {
            this.files = files;
        }
    }
}
