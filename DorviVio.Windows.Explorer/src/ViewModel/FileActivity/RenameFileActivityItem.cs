/*
 * Models a rename entry in the file activity list: the base class receives the affected
 * StorageItem, and NewName keeps the name passed in, which change-notification attributes can
 * observe.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.FileActivity
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class RenameFileActivityItem : FileActivityItem
    {
        public string NewName { get; set; }

        public RenameFileActivityItem(StorageItem storageItem, string newName) : base(storageItem)
        {
            NewName = newName;
        }
    }
}
