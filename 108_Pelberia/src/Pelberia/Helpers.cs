using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Pelberia.Common;
using Pelberia.Common.Equality;

namespace Pelberia
{
    /// <summary>
    /// Holds a number of extension methods and helper methods.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Concatenates all items to the current collection.
        /// </summary>
        /// <typeparam name="T"> The type of the items in the collection. </typeparam>
        /// <param name="collection"> The <see cref="IEnumerable{T}" /> to add items to. </param>
        /// <param name="items"> The items to add to the collection. </param>
        /// <returns> An elongated collection. </returns>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> collection, params T[] items)
        {
            // The cast selects Enumerable.Concat; passing the array uncast would bind back to this
            // params overload and recurse.
            return collection.Concat((IEnumerable<T>) items);
        }

        /// <summary>
        /// Adds a given time span in seconds to the current value and returns the result.
        /// </summary>
        public static TimeSpan AddSeconds(this TimeSpan value, double seconds)
        {
            return value.Add(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Ensures that a given string ends with the specified ending and returns the result.
        /// </summary>
        public static string EnsureEndsWith(this string? value, string end)
        {
            if (value == null)
                return end;
            // A null value yields end alone. EndsWith here uses the current culture's comparison,
            // not an ordinal one.
            return !value.EndsWith(end) ? value + end : value;
        }

        /// <summary>
        /// Checks whether a given string contains a specific string, ignoring case, and returns the result.
        /// </summary>
        public static bool ContainsTerm(this string? source, string toCheck)
        {
            // A null source gives a null comparison result, so it returns false. An empty toCheck
            // matches any non-null source at index 0.
            return source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Returns distinct elements from a sequence by using a given compare function and hash code delegate.
        /// </summary>
        /// <typeparam name="T"> The type of the elements of <paramref name="collection" />. </typeparam>
        /// <param name="collection"> The <see cref="IEnumerable{T}" /> to remove duplicate elements from. </param>
        /// <param name="compareCallback"> Delegate to the comparison function. </param>
        /// <param name="hashCodeCallback"> Delegate to the hash code function. </param>
        /// <returns> A sequence that contains distinct elements from the source sequence. </returns>
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> collection, Func<T, T, bool> compareCallback, Func<T, int> hashCodeCallback)
        {
            CommonContract.RequiresArgumentNotNull(compareCallback != null, "compareCallback");
            CommonContract.RequiresArgumentNotNull(hashCodeCallback != null, "hashCodeCallback");

            return collection.Distinct(new FuncEqualityComparer<T>(compareCallback, hashCodeCallback));
        }

        /// <summary>
        /// Produces the set difference of two sequences.
        /// </summary>
        /// <typeparam name="T"> The type of the elements of the input sequences. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements that are not also in second will be returned. </param>
        /// <param name="values"> The values to compare. </param>
        /// <returns> A sequence that contains the set difference of the elements of two sequences. </returns>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> collection, params T[] values)
        {
            // The cast avoids recursing into this overload. Except has set semantics, so
            // duplicates within collection are also dropped.
            return collection.Except((IEnumerable<T>) values);
        }

        /// <summary>
        /// Gets the value associated with the specified key. 
        /// If the key is not contained in the dictionary, the specified value is returned instead.
        /// </summary>
        /// <typeparam name="TKey"> The type of the keys in the dictionary. </typeparam>
        /// <typeparam name="TValue"> The type of the values in the dictionary. </typeparam>
        /// <param name="dictionary"> The dictionary to search in. </param>
        /// <param name="key"> The key whose value to get. </param>
        /// <param name="defaultValueCallback"> 
        /// Delegate to a function that is called to get a default value, 
        /// if the key is not present in the dictionary.
        /// </param>
        /// <returns> 
        /// The value associated with the specified key, if the key is found; 
        /// otherwise, the return value from <paramref name="defaultValueCallback" />.
        /// </returns>
        public static TValue GetValueOrDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> defaultValueCallback)
        {
            // A null key is rejected here, before the dictionary is asked to look it up.
            CommonContract.RequiresArgumentNotNull(dictionary != null, "dictionary");
            CommonContract.RequiresArgumentNotNull(key != null, "key");
            CommonContract.RequiresArgumentNotNull(defaultValueCallback != null, "defaultValueCallback");

            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                // The callback runs only on a miss and receives the missing key.
                value = defaultValueCallback(key);
            }

            return value;
        }

        /// <summary>
        /// Gets the value associated with the specified key. 
        /// If the key is not contained in the dictionary, the specified value is returned instead.
        /// </summary>
        /// <typeparam name="TKey"> The type of the keys in the dictionary. </typeparam>
        /// <typeparam name="TValue"> The type of the values in the dictionary. </typeparam>
        /// <param name="dictionary"> The dictionary to search in. </param>
        /// <param name="key"> The key whose value to get. </param>
        /// <param name="defaultValue"> The value to return, if the key is not present in the dictionary. </param>
        /// <returns> 
        /// The value associated with the specified key, if the key is found; 
        /// otherwise, <paramref name="defaultValue" />.
        /// </returns>
        public static TValue GetValueOrDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            // The caller computes defaultValue up front, even when the key is found.
            return dictionary.GetValueOrDefault(key, _ => defaultValue);
        }

        /// <summary>
        /// Gets the value associated with the specified key. 
        /// If the key is not contained in the dictionary, the specified value is returned instead.
        /// </summary>
        /// <typeparam name="TKey"> The type of the keys in the dictionary. </typeparam>
        /// <typeparam name="TValue"> The type of the values in the dictionary. </typeparam>
        /// <param name="dictionary"> The dictionary to search in. </param>
        /// <param name="key"> The key whose value to get. </param>
        /// <returns> 
        /// The value associated with the specified key, if the key is found; 
        /// otherwise, the default value for the type of the value parameter.
        /// </returns>
        public static TValue GetValueOrDefault<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.GetValueOrDefault(key, _ => default(TValue));
        }

        /// <summary>
        /// Determines whether a <see cref="IEnumerable" /> contains any elements.
        /// </summary>
        /// <param name="collection"> An <see cref="IEnumerable" /> whose elements to count. </param>
        /// <returns> true if the <see cref="IEnumerable" /> contains any elements ; otherwise, false. </returns>
        public static bool Any(this IEnumerable? collection)
        {
            // A null collection counts as empty.
            if (collection == null) return false;

            // At most one element is read, and the enumerator is disposed when it supports it.
            var en = collection.GetEnumerator();
            var hasAny = en.MoveNext();

            (en as IDisposable)?.Dispose();

            return hasAny;
        }

        /// <summary>
        /// Yields the model only when the wrapper exists and is selected; otherwise default.
        /// </summary>
        public static TModel? GetModelOrDefault<TModel>(this ISelectableModel<TModel>? selectableModel)
            => (selectableModel == null || !selectableModel.IsSelected)
                   ? default(TModel)
                   : selectableModel.Model;

        /// <summary>
        /// Searches a collection for a given item and returns the zero-based index of the first occurrence. 
        /// <note type="note"> The method uses <code>Object.Equals(...)</code> under the hood.</note>
        /// </summary>
        /// <typeparam name="T"> The type of the elements in the collection. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements to count. </param>
        /// <param name="item"> The item to locate in the collection. </param>
        /// <returns> The zero-based index of the first occurrence of item within the collection, if found; otherwise, –1. </returns>
        public static int IndexOf<T>(this IEnumerable<T> collection, T item)
        {
            // For an IList, the list's own IndexOf decides equality. A null collection falls
            // through to the predicate overload, which throws ArgumentNullException.
            var csList = collection as IList;
            if (csList != null)
                return csList.IndexOf(item!);

            return collection.IndexOf(i => Equals(i, item));
        }

        /// <summary>
        /// Searches a collection for the first item that matches a given predicate and returns the zero-based index 
        /// of the first occurrence. 
        /// </summary>
        /// <typeparam name="T"> The type of the elements in the collection. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements to count. </param>
        /// <param name="predicate"> The predicate delegate that defines the conditions of the predicate to search for. </param>
        /// <returns> The zero-based index of the first occurrence of item within the collection, if found; otherwise, –1. </returns>
        public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            var index = 0;
            // Single pass that stops at the first match; on an endless sequence with no match it
            // never returns.
            foreach (var item in collection)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Specifies a callback delegate to be invoked for each value in the sequence.
        /// </summary>
        /// <typeparam name="T"> The type of the elements in the collection. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements to count. </param>
        /// <param name="doAction"> A delegate to a 'do action' that is called for each item. </param>
        /// <returns> The source sequence with the side-effecting behavior applied. </returns>
        public static IEnumerable<T> Do<T>(this IEnumerable<T> collection, Action<T> doAction)
        {
            // Lazy: the action runs only for items actually consumed, and again on every
            // enumeration of the result.
            return collection.Select(v =>
            {
                doAction(v);
                return v;
            });
        }

        /// <summary>
        /// Executes a callback delegate for each value in the sequence.
        /// </summary>
        /// <typeparam name="T"> The type of the elements in the collection. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements to count. </param>
        /// <param name="doAction"> A delegate to a 'do action' that is called for each item. </param>
        public static void DoNow<T>(this IEnumerable<T> collection, Action<T> doAction)
        {
            // Eager: the whole sequence is enumerated immediately.
            foreach (var item in collection)
            {
                doAction(item);
            }
        }

        /// <summary>
        /// Executes a callback delegate for each value in the sequence and incorportes an index value 
        /// that represents the index of the current item.
        /// </summary>
        /// <typeparam name="T"> The type of the elements in the collection. </typeparam>
        /// <param name="collection"> An <see cref="IEnumerable{T}" /> whose elements to count. </param>
        /// <param name="doAction"> A delegate to a 'do action' that is called for each item.</param>
        public static void DoNow<T>(this IEnumerable<T> collection, Action<int, T> doAction)
        {
            var index = 0;
            foreach (var item in collection)
            {
                // Indexes start at 0 and count every item passed to the action.
                doAction(index++, item);
            }
        }

        /// <summary>
        /// Core of the sync: a source item without a mapped counterpart is passed to addCallback.
        /// Target items that no source item maps to are passed to removeCallback, after all adds.
        /// </summary>
        static void SynchronizeWith<T1, T2>(
            this IEnumerable<T1> @this,
            IEnumerable<T2> source,
            SynchronizeWithContainsDelegate<T2, T1> mappingCallback,
            Action<T2> addCallback,
            Action<T1> removeCallback)
        {
            if (@this == null)
            {
                // A null target throws NullReferenceException, not ArgumentNullException.
                throw new NullReferenceException();
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Works on a snapshot, so the callbacks may change the target while this runs.
            var items = new List<T1>(@this);

            foreach (var sourceItem in source)
            {
                T1 mappedItem;
                var hasMapped = mappingCallback(sourceItem, out mappedItem);

                if (hasMapped)
                {
                    // Remove drops the first equal occurrence only. Two source items mapping to
                    // the same target item therefore clear two occurrences, if present.
                    items.Remove(mappedItem);
                }
                else
                {
                    addCallback(sourceItem);
                }
            }

            foreach (var itemToRemove in items)
            {
                removeCallback(itemToRemove);
            }
        }

        public static void SynchronizeWith<T1, T2>(
            this IEnumerable<T1> @this,
            IEnumerable<T2> source,
            Func<T2, T1?> mappingCallback,
            Action<T2> addCallback,
            Action<T1> removeCallback)
            where T1 : class
        {
            // A null mapping result means no counterpart exists, so the source item is added.
            bool Mapping(T2 sourceItem, out T1 mappedItem)
            {
                mappedItem = mappingCallback(sourceItem)!;
                return mappedItem != null;
            }

            SynchronizeWithContainsDelegate<T2, T1> mappingCallbackBridge = Mapping;
            @this.SynchronizeWith(source, mappingCallbackBridge, addCallback, removeCallback);
        }

        public static void SynchronizeWith<T>(
            this IEnumerable<T> @this,
            IEnumerable<T> source,
            Action<T> addCallback,
            Action<T> removeCallback)
        {
            bool MappingCallback(T sourceItem, out T mappedItem)
            {
                // Contains checks the target live. In the ICollection overload, items added
                // earlier in the same pass count, so a source item repeated twice is added once.
                var contains = @this.Contains(sourceItem);
                mappedItem = contains ? sourceItem : default(T)!;
                return contains;
            }

            SynchronizeWithContainsDelegate<T, T> mappingCallbackBridge = MappingCallback;
            @this.SynchronizeWith(source, mappingCallbackBridge, addCallback, removeCallback);
        }

        public static void SynchronizeWith<T>(this ICollection<T> @this, IEnumerable<T> source)
        {
            @this.SynchronizeWith(source, item => @this.Add(item), item => @this.Remove(item));
        }

        public static void SynchronizeWith<TKey, TValue>(this IDictionary<TKey, TValue> @this, IDictionary<TKey, TValue> source)
        {
            @this.SynchronizeWith(source, item => @this[item.Key] = item.Value, item => @this.Remove(item));
        }

        public static bool IsEquivalentTo<T>(this IEnumerable<T> @this, IEnumerable<T> other, IEqualityComparer<T>? itemComparer = default)
        {
            // A null itemComparer is passed through unchanged to the collection comparer.
            var comparer = new CollectionEqualityComparer<T>(itemComparer);
            return comparer.Equals(@this, other);
        }

        public static bool IsEquivalentTo<TKey, TValue>(this IDictionary<TKey, TValue> @this, IDictionary<TKey, TValue> other, IEqualityComparer<TValue>? valuesComparer = default)
        {
            var comparer = new DictionaryEqualityComparer<TKey, TValue>(valuesComparer);
            return comparer.Equals(@this, other);
        }

        public static IObservable<T> StartWithDefault<T>(this IObservable<T> @this)
        {
            if (@this == null) throw new ArgumentNullException(nameof(@this));

            // Prepends default(T) before any value from the source.
            return @this.StartWith(default(T)!);
        }

        /// <summary>
        /// Splits a flat sequence in which each key is followed by its values. For example, [A, 1,
        /// 2, B, 3] gives A:{1, 2} and B:{3}. Values that come before the first key join the first
        /// key's group. A key equal to default(TKey) starts no new group. An item matching both
        /// types is taken as a value, and items of neither type are skipped.
        /// </summary>
        public static IEnumerable<IGrouping<TKey, TValue>> GroupPostItems<TKey, TValue>(this IEnumerable collection)
        {
            var currentKey = default(TKey);
            var pendingValues = new List<TValue>();

            foreach (var item in collection)
            {
                if (item is TValue value)
                {
                    pendingValues.Add(value);
                }
                else if (item is TKey key)
                {
                    if (!Equals(currentKey, default(TKey)))
                    {
                        // Copied with ToArray because the pending list is reused for the next
                        // group.
                        yield return new Grouping<TKey, TValue>(currentKey, pendingValues.ToArray());
                        pendingValues.Clear();
                    }

                    currentKey = key;
                }
            }

            if (!Equals(currentKey, default(TKey)))
            {
                yield return new Grouping<TKey, TValue>(currentKey, pendingValues.ToArray());
                pendingValues.Clear();
            }
        }

        private sealed class Grouping<TKey, TValue> : IGrouping<TKey, TValue>
        {
            private readonly IEnumerable<TValue> _values;

            internal Grouping(TKey key, IEnumerable<TValue> values)
            {
                _values = values;

                Key = key;
            }

            #region IGrouping<TKey,TValue> Members

            public TKey Key { get; }

            public IEnumerator<TValue> GetEnumerator()
            {
                return _values.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Sets a callback which is executed to open a URL in a browser overriding the default behavior.
        /// </summary>
        public static Action<string>? OpenInBrowserOverride { get; set; }

        /// <summary>
        /// Opens a given URL in the default browser.
        /// </summary>
        /// <param name="url"> The URL to open. </param>
        public static void OpenInBrowser(string url)
        {
            CommonContract.RequiresArgumentNotNull(url, nameof(url));

            // Read once into a local, so a concurrent reset cannot null it between the check and
            // the call.
            var overrideCallback = OpenInBrowserOverride;
            if (overrideCallback != null)
            {
                overrideCallback(url);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Shell execute lets the operating system choose the handler for the URL.
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                var startInfo = new ProcessStartInfo("xdg-open");
                // ArgumentList passes the URL as one argument, with no manual quoting.
                startInfo.ArgumentList.Add(url);
                Process.Start(startInfo);
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                var startInfo = new ProcessStartInfo("open");
                startInfo.ArgumentList.Add(url);
                Process.Start(startInfo);
            }
        }

        public static T GetValueOrDefault<T>(this T? value, Func<T>? defaultValueCallback) where T : struct
        {
            if (value.HasValue)
                return value.Value;

            // If the callback is null, default(T) is returned.
            return defaultValueCallback?.Invoke() ?? default(T);
        }

        public static int GetCountOfFlagsSetOnEnum<T>(T value) where T : struct
        {
            // Counts the set bits of the value taken as a 32-bit int; for example, 5 gives 2 and
            // -1 gives 32. Convert.ToInt32 throws for values outside the int range.
            var bits = new BitArray(new[] { Convert.ToInt32(value) });
            return bits.OfType<bool>().Count(x => x);
        }

        public static string Humanize<T>(this IReadOnlyCollection<T> collection, Func<T, string>? formatter = null)
        {
            // The default formatter maps null items to null, which string.Join writes as empty
            // text.
            formatter ??= i => i?.ToString() ?? null!;

            // For example, [a, b, c] gives "a, b and c", [a] gives "a", and an empty collection
            // gives an empty string.
            return collection.Count switch
            {
                0 => string.Empty,
                1 => formatter(collection.First()),
                _ => string.Join(", ", collection.Take(collection.Count - 1).Select(formatter)) + " and " +
                     formatter(collection.Last()),
            };
        }

        public static void AppendIfNotEmpty(StringBuilder @this, string text)
        {
            // Appends only when the builder already has content, so separators never lead.
            if (@this.Length == 0) return;

            @this.Append(text);
        }

        public static void AddRange<T>(this HashSet<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        public static IEnumerable<Exception> GetInnerExceptions(this Exception ex)
        {
            // Yields the chain of inner exceptions, outermost first, excluding ex itself. For an
            // AggregateException only InnerException is followed, not every inner exception.
            while (ex.InnerException != null)
            {
                yield return ex.InnerException;
                ex = ex.InnerException;
            }
        }

        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> collection, Random? randomizer = null)
        {
            // Each call without a randomizer creates a new Random. Every item is yielded exactly
            // once, in random order, from a private copy.
            randomizer = randomizer ?? new Random();
            var result = collection.ToList();
            while (result.Any())
            {
                var index = randomizer.Next(result.Count);
                yield return result[index];
                result.RemoveAt(index);
            }
        }

        public static int Count(this IEnumerable collection)
        {
            var i = 0;
            // Counts by enumerating the whole sequence, with no shortcut for collections.
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                i++;
            }

            return i;
        }

        delegate bool SynchronizeWithContainsDelegate<T1, T2>(T1 sourceItem, out T2 mappedItem);
    }
}
