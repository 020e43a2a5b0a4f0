using System.Collections.Generic;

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
    }
}
