using System.Collections.Generic;
using System.Linq;

namespace GalsaRio.Common.Utils
{
    /// <summary>
    /// Null-safe equality for the Equals overrides of settings classes.
    /// </summary>
    public static class CompareUtil
    {
        /// <summary>
        /// True when both are null or a equals b.
        /// </summary>
        public static bool AreEqual<T>(T a, T b)
        {
            return EqualityComparer<T>.Default.Equals(a, b);
        }

        /// <summary>
        /// True when both lists are null, or both hold equal items in the same order.
        /// </summary>
        public static bool AreEquals<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            return a.SequenceEqual(b);
        }
    }
}
