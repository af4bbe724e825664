/*
 * Returns the first item that matches along with a flag telling whether any matched, so a match
 * equal to default (null or 0) can be told apart from no match.
 */
using System;
using System.Collections.Generic;

namespace Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>The first item the predicate accepts, with whether there was one.</summary>
        public static bool TryFirstOrDefault<T>(this IEnumerable<T> items, out T item, Func<T, bool> predicate)
        {
            // Stops at the first match; an empty sequence returns false without calling the
            // predicate.
            foreach (T candidate in items)
            {
                if (predicate(candidate))
                {
                    item = candidate;
                    return true;
                }
            }
            item = default;
            return false;
        }
    }
}
