/*
 * Adds a key-based set union and a general ForEach to sequences. Union builds a
 * LambdaEqualityComparer from the key selector and hands it to LINQ's Union.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaRio.Common
{
    public static class LambdaExtensions
    {
        public static IEnumerable<TSource> Union<TSource, TComparable>(this IEnumerable<TSource> source1, IEnumerable<TSource> source2, Func<TSource, TComparable> keySelector)
        {
            // Items are yielded in order from source1 and then source2, and an item is dropped if
            // its key has already been yielded, so source1 wins ties.
            return source1.Union(source2, new LambdaEqualityComparer<TSource, TComparable>(keySelector));
        }

        /// <summary>
        /// Runs the action for each item in order (List.ForEach for any sequence).
        /// </summary>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
