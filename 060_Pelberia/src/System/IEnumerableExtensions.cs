/*
 * Adds LINQ-style helpers: counting and emptiness checks for non-generic sequences, Distinct with
 * callback-based equality, params overloads of Except and Concat, index search, equivalence
 * checks, string joining, and predicate tests with defined results on empty input. Most walk the
 * source directly and stop at the first decisive item.
 */
using System.Collections;
using Pelberia.Client;

namespace System;

public static class IEnumerableExtensions
{
    public static bool Any(this IEnumerable collection)
    {
        ArgumentNullException.ThrowIfNull(collection);

        var enumerator = collection.GetEnumerator();
        // Non-generic enumerators need not be disposable, so the as-cast yields null for them and
        // the using block then disposes nothing.
        using (enumerator as IDisposable)
        {
            return enumerator.MoveNext();
        }
    }

    public static int Count(this IEnumerable collection)
    {
        ArgumentNullException.ThrowIfNull(collection);

        var enumerator = collection.GetEnumerator();
        using (enumerator as IDisposable)
        {
            var count = 0;
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }
    }

    public static bool IsEmpty<T>(this IEnumerable<T> collection) =>
        !collection.Any();

    public static IEnumerable<T> Distinct<T>(this IEnumerable<T> collection, Func<T, T, bool> compareCallback, Func<T, int> hashCodeCallback) =>
        collection.Distinct(new FuncEqualityComparer<T>(compareCallback, hashCodeCallback));

    public static IEnumerable<T> Distinct<T>(this IEnumerable<T> collection, Func<T, int> hashCodeCallback) =>
        collection.Distinct(new HashCodeEqualityComparer<T>(hashCodeCallback));

    public static IEnumerable<T> Except<T>(this IEnumerable<T> collection, params T[] values) =>
        Enumerable.Except(collection, values);

    public static IEnumerable<T> Concat<T>(this IEnumerable<T> collection, params T[] items) =>
        Enumerable.Concat(collection, items);

    public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
    {
        ArgumentNullException.ThrowIfNull(collection);

        ArgumentNullException.ThrowIfNull(predicate);

        // Zero-based position of the first match, counted as items are read; -1 when nothing
        // matches, including for an empty sequence.
        var index = 0;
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

    public static bool IsEquivalentTo<T>(this IEnumerable<T> @this, IEnumerable<T> other, IEqualityComparer<T>? itemComparer = null) =>
        new CollectionEqualityComparer<T>(itemComparer).Equals(@this, other);

    /// <summary>
    /// A null prefix or postfix concatenates as empty text, and each item is turned into text by
    /// string.Join.
    /// </summary>
    public static string ToJoinedString<T>(this IEnumerable<T> enumeration, string separator = ", ", string? prefix = null, string? postfix = null) =>
        prefix + string.Join(separator, enumeration) + postfix;

    public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
    {
        foreach (var item in enumeration)
        {
            action(item);
        }
    }

    public static bool HasAny(this IEnumerable enumeration, Func<object, bool> predicate)
    {
        foreach (var item in enumeration)
        {
            if (predicate(item))
            {
                return true;
            }
        }

        return false;
    }

    public static bool AllAndNotEmpty<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        // Unlike All, an empty source gives false: nonEmpty stays false only when the loop never
        // runs. It stops at the first failing item.
        var nonEmpty = false;
        foreach (var item in source)
        {
            nonEmpty = true;
            if (!predicate(item))
            {
                return false;
            }
        }

        return nonEmpty;
    }

    public static bool AnyOrEmpty<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        // Unlike Any, an empty source gives true; with items, it is true at the first match and
        // false if none matches.
        var isEmpty = true;
        foreach (var item in source)
        {
            isEmpty = false;
            if (predicate(item))
            {
                return true;
            }
        }

        return isEmpty;
    }

    public static (IEnumerable<T> whereTrue, IEnumerable<T> whereFalse) Partition<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        // ToLookup reads the whole source once up front; a key with no items yields an empty
        // sequence, so both halves are always present.
        var lookup = source.ToLookup(predicate);
        return (lookup[true], lookup[false]);
    }

    /// <summary>
    /// Returns the first match, else the first item, else null for an empty source.
    /// </summary>
    public static TSource? FirstOrFirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        where TSource : class =>
        source.FirstOrDefault(predicate) ?? source.FirstOrDefault();
}
