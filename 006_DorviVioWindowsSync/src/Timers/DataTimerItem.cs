using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Sync.Timers
{
    [NotifyPropertyChanged]
    public class DataTimerItem<T> : FileActivityTimerItem
    {
        public T Data { get; private set; }
    }
}
