/*
 * The sync item type queued by timer tasks, adding property change notification to
 * FileActivitySyncItem and nothing else.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Sync.Timers
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class FileActivityTimerItem : FileActivitySyncItem
    {
        public FileActivityTimerItem(System.Type taskType) : base(taskType)
        {
        }
    }
}
