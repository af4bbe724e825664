/*
 * Swaps in a fallback when a list is null or empty, and makes a string unique against a list by
 * adding a number.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Client;

public static class IListExtensions
{
    public static IList<T> OrDefaultIfNullOrEmpty<T>(this IList<T> list, IList<T> defaultValue)
    {
        return list.OrDefaultIfNullOrEmpty(() => defaultValue);
    }

    public static IList<T> OrDefaultIfNullOrEmpty<T>(this IList<T> list, Func<IList<T>> getDefaultValue)
    {
        return list is { Count: not 0 } ? list : getDefaultValue();
    }

    public static string GetUnique(this IList<string> list, string item)
    {
        var orig = item;
        // Tries the item itself first, then the original text with " #2", " #3" and so on up to "
        // #999".
        for (var i = 2; i < 1000; i++)
        {
            if (!list.Contains(item))
            {
                return item;
            }

            item = orig + " #" + i;
        }

        return item;
    }
}
