using DorviVio.Windows.Sync.Tasks.Local;
using GalsaRio.Common.Data;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Sync.Timers
{
    /// <summary>
    /// PostSharp adds property change notification; the class itself declares no members.
    /// </summary>
    [NotifyPropertyChanged]
    public class FileActivityFSWSyncItem : FileActivitySyncItem
    {
    }
}
