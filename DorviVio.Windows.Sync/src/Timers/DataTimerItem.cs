/*
 * A timer queue item that also carries a typed payload, set once at construction and readable
 * through Data.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Sync.Timers
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class DataTimerItem<T> : FileActivityTimerItem
    {
        public DataTimerItem(System.Type taskType, T data) : base(taskType)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
