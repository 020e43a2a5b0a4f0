using DorviVio.Windows.Sync.Tasks.Local;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Sync.Timers
{
    /// <summary>
    /// PostSharp adds property change notification; the class itself declares only its constructor.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FileActivityFSWSyncItem : FileActivitySyncItem
    {
        public FileActivityFSWSyncItem(System.Type taskType, DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem storageItem) : base(taskType, storageItem)
        {
        }
    }
}
