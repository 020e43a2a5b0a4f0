/*
 * Treats two objects as equal when the keys that the supplied delegate extracts from them are
 * equal. Nulls are handled first, so the delegate only ever sees non-null objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalsaRio.Common
{
    public class LambdaEqualityComparer<TSource, TComparable> : IEqualityComparer<TSource>
    {
        private Func<TSource, TComparable> _keyGetter;

        public LambdaEqualityComparer(Func<TSource, TComparable> keyGetter)
        {
            _keyGetter = keyGetter;
        }

        public bool Equals(TSource x, TSource y)
        {
            // Two nulls are equal; a null and a non-null are not.
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            // This resolves to the static object.Equals, so keys are compared through their own
            // Equals override, and value-type keys are boxed.
            return Equals(_keyGetter(x), _keyGetter(y));
        }

        public int GetHashCode(TSource obj)
        {
            if (obj == null)
            {
                // A null object and a null key get different fixed hash codes.
                return int.MinValue;
            }
            TComparable key = _keyGetter(obj);
            if (key == null)
            {
                return int.MaxValue;
            }
            return key.GetHashCode();
        }
    }
}
