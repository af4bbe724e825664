/*
 * Add and remove helpers that report whether the collection actually changed, for generic
 * collections and for non-generic IList.
 */
using System.Collections;
using Pelberia.Client;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class CollectionExtensions
{
    /// <summary>
    /// With a selector, two items count as duplicates when their selected values are equal; without
    /// a selector, default equality is used.
    /// </summary>
    public static bool TryAdd<TItem, TCompareValue>(this ICollection<TItem> collection, TItem item, Func<TItem, TCompareValue>? compareValueSelector = null)
    {
        var comparer = compareValueSelector is not null ? (IEqualityComparer<TItem>)new FuncValueEqualityComparer<TItem, TCompareValue>(compareValueSelector) : EqualityComparer<TItem>.Default;
        if (collection.Contains(item, comparer))
            return false;

        collection.Add(item);
        return true;
    }
    
    /// <summary>
    /// The non-generic overloads rely on the list's own Contains and Remove, so equality is
    /// whatever that list implements.
    /// </summary>
    public static bool TryAdd(this IList list, object? item)
    {
        if (list.Contains(item))
            return false;

        list.Add(item);
        return true;
    }

    public static bool TryRemove<TItem, TCompareValue>(this ICollection<TItem> collection, TItem item, Func<TItem, TCompareValue>? compareValueSelector = null)
    {
        var comparer = compareValueSelector is not null ? (IEqualityComparer<TItem>)new FuncValueEqualityComparer<TItem, TCompareValue>(compareValueSelector) : EqualityComparer<TItem>.Default;
        // Finds the first stored item that matches under the comparer and removes that stored
        // instance. Passing the argument to Remove directly would use the collection's own
        // equality and could miss an item that is equal only by its selected value.
        var collectionItems = collection.Where(i => comparer.Equals(i, item)).Take(1).ToList();
        
        if (collectionItems.Count == 0)
            return false;

        collection.Remove(collectionItems[0]);
        return true;
    }
    
    public static bool TryRemove(this IList list, object? item)
    {
        if (!list.Contains(item))
            return false;

        list.Remove(item);
        return true;
    }
}
