using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public static class CollectionExtensions
    {
        public static IEnumerable<IEnumerable<T>> TakeChunks<T>(this IEnumerable<T> source, int size)
        {
            var result = new List<T>(size);

            foreach (var element in source)
            {
                result.Add(element);
                if (result.Count == size)
                {
                    yield return result;
                    result = new List<T>(size);
                }
            }

            if (result.Count > 0)
                yield return result;
        }

        public static IEnumerable<Tuple<T,T>> TakePairs<T>(this IEnumerable<T> source)
        {
            if (!source.Any()) yield break;
            var first = source.First();
            foreach (var second in source.Skip(1))
            {
                yield return Tuple.Create(first, second);
                first = second;
            }
        }

        /// <summary>
        /// Splits a sequence into chunks of a given size.
        /// A trailing chunk that is not full is dropped.
        /// </summary>
        /// <typeparam name="T">Type of element in the source sequence.</typeparam>
        /// <param name="source">The source sequence to split.</param>
        /// <param name="size">Size of the chunk.</param>
        /// <returns>Sequence of chunk sequences.</returns>
        public static IEnumerable<List<T>> TakeFullChunks<T>(this IEnumerable<T> source, int size)
        {
            var result = new List<T>(size);

            foreach (var element in source)
            {
                result.Add(element);
                if (result.Count == size)
                {
                    yield return result;
                    result = new List<T>(size);
                }
            }
        }

        /// <summary>
        /// Convert IEnumerable into a new HashSet
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="s"></param>
        /// <returns>New HashSet object</returns>
        public static HashSet<T> ToSet<T>(this IEnumerable<T> s)
        {
            var result = new HashSet<T>();
            s.Foreach(result.Add);
            return result;
        }

        public static string JoinWith<T>(this IEnumerable<T> s, string separator = ",")
        {
            return string.Join(separator, s);
        }

        public static string JoinLines<T>(this IEnumerable<T> s, string separator = "")
        {
            return string.Join(separator + Environment.NewLine, s);
        }

        /// <summary>
        /// Useful to check if something from a collection is null without
        /// intervening if-statements.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns>True if given object is null or has zero elements</returns>
        public static bool IsNullOrEmpty<T>(this List<T> t)
        {
            return (t?.Count ?? 0) == 0;
        }

        /// <summary>
        /// Useful to check if something from a collection is null without
        /// intervening if-statements.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns>True if given object is null or has zero elements</returns>
        public static bool IsNullOrEmpty<T>(this T[] t)
        {
            return (t?.Length ?? 0) == 0;
        }

        public static IEnumerable<T> Foreach<T>(this IEnumerable<T> x, Action<T> f)
        {
            foreach (var i in x)
                f(i);
            return x;
        }
        public static IEnumerable<T> Foreach<T, S>(this IEnumerable<T> x, Func<T, S> f)
        {
            foreach (var i in x)
                f(i);
            return x;
        }
        public static List<T> Foreach<T>(this List<T> x, Action<T> f)
        {
            foreach (var i in x)
                f(i);
            return x;
        }

        public static Dictionary<K, V> ToDictionarySafe<T, K, V>(this IEnumerable<T> x, Func<T, K> keyf, Func<T, V> valf)
        {
            var d = new Dictionary<K, V>();
            foreach (var i in x)
            {
                var k = keyf(i);
                if (!d.ContainsKey(k))
                {
                    var v = valf(i);
                    d[k] = v;
                }
            }
            return d;
        }

        /// <summary>
        /// Convert IEnumerable to a dictionary mapping unique
        /// keys to a list of values.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="K"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="x">An IEnumerable of the base type being converted</param>
        /// <param name="keyf">
        /// Function performing the mapping from base type to unique dictionary
        /// keys. Note that keys MUST implement GetHashCode(), by default this
        /// works for primitive types.
        /// </param>
        /// <param name="valf">Function performing mapping from base type to value type</param>
        /// <returns>Dictionary mappping unique keys to lists of values</returns>
        public static Dictionary<K, List<V>> ToDictionaryMulti<T, K, V>(
            this IEnumerable<T> x, Func<T, K> keyf, Func<T, V> valf)
        {
            return x
                .GroupBy(i => keyf(i))
                .ToDictionary(
                    i => i.Key,
                    i => i.Select(j => valf(j))
                          .ToList());
        }

        /// <summary>
        /// Reverses a dictionary mapping unique, single keys to lists of items.
        /// </summary>
        /// <typeparam name="K">
        /// Type of key for the dictionary, make sure this is a type that
        /// implements GetHashCode() or use key types like string/int.
        /// </typeparam>
        /// <typeparam name="V">Type of item in the list.</typeparam>
        /// <param name="x">Dictionary mapping keys to lists of items.</param>
        /// <returns>
        /// Dictionary mapping each item from lists in original dictionary to
        /// their associated values in the original dictionary.
        /// </returns>
        public static Dictionary<V, K> ReverseDictionaryMulti<K, V>(
            this Dictionary<K, List<V>> x)
        {
            var r = new Dictionary<V, K>();
            foreach (var kvp in x)
            {
                foreach (var i in kvp.Value)
                {
                    r[i] = kvp.Key;
                }
            }
            return r;
        }

        /// <summary>
        /// Convert IEnumerable to a dictionary mapping unique
        /// keys to a list of original objects. 
        /// </summary>
        /// <remarks>
        /// This method is equivalent to using (x, i => i) as the arguments.
        /// </remarks>
        /// <typeparam name="T">Base type.</typeparam>
        /// <typeparam name="K">Key type.</typeparam>
        /// <param name="x">An IEnumerable of the base type being converted</param>
        /// <param name="keyf">
        /// Function performing the mapping from base type to unique dictionary
        /// keys. Note that keys MUST implement GetHashCode(), by default this
        /// works for primitive types.
        /// </param>
        /// <returns>Dictionary with unique keys mapping to lists of objects</returns>
        public static Dictionary<K, List<T>> ToDictionaryMulti<T, K>(
            this IEnumerable<T> x, Func<T, K> keyf)
        {
            return x.ToDictionaryMulti(i => keyf(i), i => i);
        }

        public static V GetOrDefault<K, V>(this IDictionary<K, V> m, params K[] keys)
        {
            foreach (K key in keys)
                if (m.TryGetValue(key, out V val))
                    return val;
            return default(V);
        }

        public static K TryReplace<K>(
            this IDictionary<K, K> m,
            K k)
        {
            if (m.TryGetValue(k, out K v))
            {
                return v;
            }
            return k;
        }

        /// <summary>
        /// Retry (possibly or forever) a Task (asynchronous method) until
        /// it completes. Errors are silenced.
        /// </summary>
        /// <param name="f">Task creating function to be called.</param>
        /// <param name="cancel">Optional cancellation token.</param>
        /// <param name="onError">Optional action which will be called for each error.</param>
        /// <returns>Task which when awaited will complete when the Task successfully runs or is cancelled.</returns>
        public static async Task AwaitAndRetry(
            this Func<Task> f,
            CancellationToken? cancel = null,
            Action<Exception> onError = null)
        {
            while (true)
                try
                {
                    if (cancel?.IsCancellationRequested == true) return;
                    await f();
                    return;
                }
                catch (Exception e)
                {
                    if (cancel?.IsCancellationRequested == true) return;
                    try
                    {
                        onError?.Invoke(e);
                    }
                    catch { }
                    await Task.Delay(5000);
                }
        }
    }
}
