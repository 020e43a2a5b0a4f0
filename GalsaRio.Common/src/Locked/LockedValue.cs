/*
 * Guards a single value with a lock and adds a conditional SetValue that asks an optional
 * predicate, given the new and the current value, whether to refuse the write. LockedBoolean's
 * default predicate refuses whenever the current value is true.
 */
using System;

namespace GalsaRio.Common.Locked
{
    public class LockedValue<T>
    {
        private object _lock = new object();
        private T _value;
        private Func<T, T, bool> _checkValue;
        public T Value
        {
            get
            {
                lock (_lock)
                {
                    return _value;
                }
            }
            set
            {
                lock (_lock)
                {
                    _value = value;
                }
            }
        }

        /// <summary>
        /// Set value to T type object safely
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>true if value has set, false either</returns>
        public bool SetValue(T value)
        {
            lock (_lock)
            {
                // With a null predicate every write is accepted; the plain Value setter bypasses
                // the predicate entirely.
                if (_checkValue?.Invoke(value, _value) ?? false)
                {
                    return false;
                };
                _value = value;
                return true;
            }
        }
        public LockedValue() : this(null) { }
        public LockedValue(Func<T,T,bool> checkValue)
        {
            _checkValue = checkValue;
        }
    }

    /// <summary>
    /// Info about default bool value
    /// https://docs.microsoft.com/en-us/dotnet/visual-basic/language-reference/data-types/boolean-data-type 
    /// </summary>
    public class LockedBoolean : LockedValue<bool>
    {
        /// <summary>
        /// Example: starting from false, SetValue(true) is accepted; every later SetValue returns
        /// false, so the flag can be claimed only once.
        /// </summary>
        public LockedBoolean() : this((v1, v2) => v2) { }
        public LockedBoolean(Func<bool,bool,bool> _checkValue) : base(_checkValue) { }
    }
}
