/*
 * Adds projected key and value pairs to a dictionary through its indexer, so an existing or
 * repeated key is overwritten by the later item.
 */
using System.Collections.Generic;

namespace System;

public static class EnumerableExtensions
{
    public static void AddRange<TKey, TValue, TElement>(this IDictionary<TKey, TValue> source, IEnumerable<TElement> range, Func<TElement, TKey> keyProjection, Func<TElement, TValue> valueProjection)
    {
        foreach (var item in range)
        {
            var key = keyProjection(item);
            var value = valueProjection(item);
            source[key] = value;
        }
    }
}
