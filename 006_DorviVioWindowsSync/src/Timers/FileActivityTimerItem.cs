using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Sync.Timers
{
    [NotifyPropertyChanged]
    public partial class FileActivityTimerItem : FileActivitySyncItem
    {
        public FileActivityTimerItem(System.Type taskType) : base(taskType)
        {
        }
    }
}
