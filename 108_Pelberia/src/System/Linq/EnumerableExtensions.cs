/*
 * Adds LINQ-style helpers: a null-tolerant emptiness test, flattening of untyped nested sequences,
 * building ConcurrentDictionary instances, grouping runs of adjacent items, predicate-based
 * exclusion, and disposing every element.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq
{
    public static class EnumerableExtensions
    {
        // FirstOrFirstOrDefault stands in System.IEnumerableExtensions (the same method).

        // IsEmpty (throws on null; use IsNullOrEmpty where null is possible) stands in System.IEnumerableExtensions.

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            if (collection == null)
                return true;

            // Any stops at the first element, so a long or lazy sequence is only started, not
            // walked.
            return !collection.Any();
        }

        /// <summary>
        /// Flattens lazily; a null inner sequence throws when it is reached.
        /// </summary>
        public static IEnumerable SelectMany(this IEnumerable<IEnumerable> enumerable)
        {
            foreach (var inner in enumerable)
            {
                foreach (var o in inner)
                    yield return o;
            }
        }

        public static ConcurrentDictionary<TKey, TSource> ToConcurentDictionary<TSource, TKey>(this IEnumerable<TSource>
            source, Func<TSource, TKey> keySelector)
        {
            return ToConcurentDictionary(source, keySelector, IdentityFunction<TSource>.Instance, null);
        }

        public static ConcurrentDictionary<TKey, TSource> ToConcurentDictionary<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            IEqualityComparer<TKey> comparer)
        {
            return ToConcurentDictionary(source, keySelector, IdentityFunction<TSource>.Instance, comparer);
        }

        public static ConcurrentDictionary<TKey, TElement> ToConcurentDictionary<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector)
        {
            return ToConcurentDictionary(source, keySelector, elementSelector, comparer: null);
        }

        /// <summary>
        /// All overloads end here; a null comparer falls back to the key type's default equality.
        /// </summary>
        public static ConcurrentDictionary<TKey, TElement> ToConcurentDictionary<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector,
            IEqualityComparer<TKey> comparer)
        {
            if (keySelector == null)
                throw new ArgumentNullException(nameof(keySelector));
            if (elementSelector == null)
                throw new ArgumentNullException(nameof(elementSelector));

            var dic = new ConcurrentDictionary<TKey, TElement>(comparer ?? EqualityComparer<TKey>.Default);

            // TryAdd keeps the first element for a duplicate key and silently skips later ones,
            // unlike ToDictionary, which throws.
            foreach (var element in source)
                dic.TryAdd(keySelector(element), elementSelector(element));

            return dic;
        }

        internal class IdentityFunction<TElement>
        {
            public static Func<TElement, TElement> Instance
            {
                // Each read builds a new lambda that returns its argument.
                get { return x => x; }
            }
        }

        /// <summary>
        /// Splits a sequence into runs where each item satisfies condition with its predecessor;
        /// with (a, b) =&gt; b == a + 1 on 1,2,3,5,6 it yields [1,2,3] and [5,6].
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GroupWhile<T>(this IEnumerable<T> seq, Func<T, T, bool> condition)
        {
            // Runs lazily: First throws on an empty sequence only once enumeration starts, and the
            // source is enumerated twice, by First and by Skip.
            var prev = seq.First();
            var list = new List<T> {prev};
            foreach (var item in seq.Skip(1))
            {
                if (!condition(prev, item))
                {
                    yield return list;
                    // A fresh list is started so the run already yielded is never changed
                    // afterwards.
                    list = new List<T>();
                }
                list.Add(item);
                prev = item;
            }
            yield return list;
        }

        public static IEnumerable<T> Except<T>(this IEnumerable<T> collection, Func<T, bool> conditionToSkip)
        {
            return collection.Where(item => !conditionToSkip(item));
        }

        /// <summary>
        /// A null collection is ignored; items are disposed in enumeration order.
        /// </summary>
        public static void DisposeCollectionMembers<T>(this IEnumerable<T> collection) where T : IDisposable
        {
            if (collection != null)
                foreach (var item in collection)
                    item.Dispose();
        }
    }
}
