using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GalsaRio.Common.Collections
{
    /// <summary>
    /// Lock-guarded list. ToReadOnlyCollection works on a snapshot, so the list may change while a
    /// caller walks it.
    /// </summary>
    public class ConcurrentList<T>
    {
        protected readonly object _lock = new object();
        protected readonly List<T> _list = new List<T>();

        public void Add(T item)
        {
            lock (_lock)
            {
                _list.Add(item);
            }
        }

        public bool Remove(T item)
        {
            lock (_lock)
            {
                return _list.Remove(item);
            }
        }

        public IReadOnlyCollection<T> ToReadOnlyCollection()
        {
            lock (_lock)
            {
                return new ReadOnlyCollection<T>(_list.ToArray());
            }
        }
    }
}
