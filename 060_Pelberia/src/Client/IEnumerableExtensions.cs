/*
 * Extension helpers over sequences: joining, per-item actions, predicate tests whose result on an
 * empty sequence differs from LINQ's All and Any, and splitting by a predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client;

public static class IEnumerableExtensions
{
    public static string ToJoinedString<T>(this IEnumerable<T> enumeration,
        string separator = ", ") =>
            string.Join(separator, enumeration);

    public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
    {
        foreach (var item in enumeration)
            action(item);
    }

    public static bool HasAny(this System.Collections.IEnumerable enumeration, Func<object, bool> predicate)
    {
        foreach (var item in enumeration)
            if (predicate(item))
                return true;
        return false;
    }

    public static bool AllAndNotEmpty<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        bool allMet = false;
        foreach (var item in source)
        {
            // Set only once an item exists, so an empty source yields false, unlike All.
            allMet = true;
            if (!predicate(item))
                return false;
        }
        return allMet;
    }

    public static bool AnyOrEmpty<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        bool allMet = true;
        foreach (var item in source)
        {
            // Cleared on the first item, so only an empty source yields true without any match.
            allMet = false;
            if (predicate(item))
                return true;
        }
        return allMet;
    }

    public static (IEnumerable<T> positives, IEnumerable<T> negatives) Partition<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        // ToLookup enumerates the source eagerly, once; a missing key gives an empty sequence, so
        // neither half is null when every item lands on one side.
        var lookup = source.ToLookup(predicate);
        return (positives: lookup[true], negatives: lookup[false]);
    }
}
