using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GalsaRio.Common.Collections
{
    /// <summary>
    /// Lock-guarded collection that reports its changes. CollectionChanged is raised after the lock
    /// is released, on the thread that made the change; enumeration works on a snapshot.
    /// </summary>
    public class ConcurrentObservableCollection<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly object _lock = new object();
        private readonly List<T> _list = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(T item)
        {
            int index;
            lock (_lock)
            {
                index = _list.Count;
                _list.Add(item);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            int index;
            lock (_lock)
            {
                index = _list.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }

                _list.RemoveAt(index);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public IReadOnlyCollection<T> ToReadOnlyCollection()
        {
            lock (_lock)
            {
                return new ReadOnlyCollection<T>(_list.ToArray());
            }
        }

        public IEnumerator<T> GetEnumerator() => ToReadOnlyCollection().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
