/*
 * Holds the recycle bin items and storage name for a removal activity, and gets its property
 * change notifications from the two attributes rather than handwritten code.
 */
using System.Collections.Generic;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class RemoveRecycleBinItemsFileActivityItem : FileActivityItem
    {
        public List<RecycleBinItem> RecycleBinItems { get; set; }
        public string StorageName { get; set; }
    }
}
