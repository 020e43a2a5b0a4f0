/*
 * Adapts delegates to the standard comparer interfaces, so sorting, ordering and hash-based
 * collections can take inline lambdas. Each class stores its delegates once and calls them on
 * every comparison.
 */
using System.Collections.Generic;

using System;
using System.Collections;

namespace GalsaRio.Common
{
    public class FuncComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _comparer;

        public FuncComparer(Func<T, T, int> comparer)
        {
            _comparer = comparer;
        }

        public int Compare(T x, T y)
        {
            // A null delegate makes every pair compare as equal, so a sort gives no meaningful
            // order instead of throwing.
            return _comparer != null ? _comparer(x, y) : 0;
        }
    }

    public class FuncEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _comparer;
        private readonly Func<T, int> _hash;
        
        /// <summary>
        /// Every item hashes to 0, so hash-based collections put all items in one bucket and must
        /// run the equality delegate against each of them.
        /// </summary>
        public FuncEqualityComparer(Func<T, T, bool> comparer)
            : this(comparer, t => 0)
        { }
        
        public FuncEqualityComparer(Func<T, T, bool> comparer, Func<T, int> hash)
        {
            _comparer = comparer;
            _hash = hash;
        }

        public bool Equals(T x, T y)
        {
            return _comparer(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _hash(obj);
        }
    }
}
