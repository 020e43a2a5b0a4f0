using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaRio.Common.Locked
{
    /// <summary>
    /// Lock-guarded list. The optional comparer receives (candidate, existing) and replaces Equals
    /// in the uniqueness and lookup checks.
    /// </summary>
    public class LockedList<T>
    {
        protected object _lock = new object();
        protected List<T> _list = new List<T>();
        protected Func<T, T, bool> _checkValue;

        public LockedList() : this(null) { }
        public LockedList(Func<T, T, bool> checkValue)
        {
            _checkValue = checkValue;
        }
        /// <summary>
        /// Add allows duplicates; use TryAdd for uniqueness.
        /// </summary>
        public void Add(T value)
        {
            lock (_lock)
            {
                _list.Add(value);
            }
        }
        /// <summary>
        /// Try add unique value to list
        /// </summary>
        /// <param name="value">Value to add</param>
        /// <returns>true if not exist and added, false if exist</returns>
        public bool TryAdd(T value)
        {
            lock (_lock)
            {
                if (_checkValue == null)
                {
                    if(_list.Contains(value)) { return false; }
                }
                else if (_list.Exists(v => _checkValue(value, v))) { return false; }
                _list.Add(value);
                return true;
            }
        }
        /// <summary>
        /// Try remove value from list by value
        /// </summary>
        /// <param name="value">Value to remove</param>
        /// <returns>true if exist and removed, false if not exist</returns>
        public bool Remove(T value)
        {
            lock (_lock)
            {
                if (_checkValue == null)
                {
                    if (!_list.Contains(value)) { return false; }
                }
                else
                {
                    int index = _list.FindIndex(v => _checkValue(value, v));
                    if (index < 0) { return false; }
                    _list.RemoveAt(index);
                    return true;
                }
                // Without a comparer, removal uses Equals.
                return _list.Remove(value);
            }
        }
        /// <summary>
        /// Checking if value exist in list 
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>true if exist, false if not exist</returns>
        public bool Contains(T value)
        {
            lock (_lock)
            {
                if (_checkValue == null)
                {
                    return _list.Contains(value);
                }
                return _list.Exists(v => _checkValue(value, v));
            }
        }

        public List<T> ToList()
        {
            lock (_lock) 
            {
                // Returns a copy, so callers can enumerate it without holding the lock.
                return new List<T>(_list); 
            }
        }

        public bool IsEmpty
        { 
            get 
            {
                lock (_lock)
                {
                    return _list.Count == 0;
                }
            } 
        }

        public void Clear()
        {
            lock (_lock)
            {
                _list.Clear();
            }
        }
    }
}
