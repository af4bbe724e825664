using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;
using Pelberia.Common.Equality;

namespace System.Collections.Generic
{
    /// <summary>
    /// Bulk add, remove and replace helpers for collections and dictionaries.
    /// </summary>
    public static class Extensions
    {
        public static void Remove<T>(this ICollection<T> collection, IEnumerable<T> itemsToRemove)
        {
            foreach (var item in itemsToRemove)
                collection.Remove(item);
        }

        public static void AddRange<T>(this HashSet<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        public static void Remove<TKey,TValue>(this IDictionary<TKey,TValue> dictionary, IEnumerable<TKey> keysToRemove)
        {
            foreach (var key in keysToRemove)
                dictionary.Remove(key);
        }

        public static void Remove<TKey,TValue>(this IDictionary<TKey,TValue> dictionary, Func<KeyValuePair<TKey,TValue>,bool> conditionToRemove)
        {
            // Iterates over a snapshot, because removing from the dictionary while enumerating it
            // would throw.
            foreach (var pair in dictionary.ToArray())
            {
                if(conditionToRemove(pair))
                    dictionary.Remove(pair.Key);
            }
        }

        public static void AddRange<TKey,TValue>(this IDictionary<TKey,TValue> dictionary, IEnumerable<KeyValuePair<TKey,TValue>> items)
        {
            // Add throws on a duplicate key, including duplicates within items itself.
            foreach (var item in items)
                dictionary.Add(item.Key,item.Value);
        }

        public static void Replace<TKey,TValue>(this IDictionary<TKey,TValue> dictionary, IEnumerable<KeyValuePair<TKey,TValue>> items)
        {
            // The dictionary is cleared first. If AddRange then throws on a duplicate key, the
            // dictionary is left partially filled.
            dictionary.Clear();
            dictionary.AddRange(items);
        }

        /// <summary>
        /// Removes from the collection items with same identifiers.
        /// </summary>
        /// <typeparam name="TItem">Type of the collection items.</typeparam>
        /// <typeparam name="TKey">Type of the identifier.</typeparam>
        /// <param name="source">Source collection.</param>
        /// <param name="others">Items to exclude.</param>
        /// <param name="idSelector">Based on this function items are compared and removed.</param>
        /// <returns>Collection without items which have the same identifier as items which should be excluded.</returns>
        public static IEnumerable<TItem> Except<TItem, TKey>(this IEnumerable<TItem> source,
            IEnumerable<TItem> others,
            Func<TItem, TKey> idSelector)
            => source.Except(others, new FuncEqualityComparer<TItem>(
                (a, b) => Equals(idSelector(a), idSelector(b)),
                x => idSelector(x)?.GetHashCode() ?? 0));
    }
}
