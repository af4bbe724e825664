using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client;

/// <summary>
/// Compares collections as sets of distinct items under the item comparer, while also requiring the
/// same total count of elements.
/// </summary>
public sealed class CollectionEqualityComparer<T> : IEqualityComparer<IEnumerable<T>>
{
    private readonly IEqualityComparer<T> _itemComparer;

    public CollectionEqualityComparer()
    {
        _itemComparer = EqualityComparer<T>.Default;
    }

    public CollectionEqualityComparer(IEqualityComparer<T> itemComparer)
    {
        _itemComparer = itemComparer ?? EqualityComparer<T>.Default;
    }

    public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
    {
        if (x == null)
        {
            return y == null;
        }
        else
        {
            if (y == null)
            {
                return false;
            }
        }

        // Counts include duplicates, so {a, a, b} and {a, b, b} have equal counts and equal sets
        // and compare as equal.
        var l1 = 0;
        var l2 = 0;

        var set = new HashSet<T>(_itemComparer);
        var second = new HashSet<T>(_itemComparer);

        foreach (var firstValue in x)
        {
            l1++;
            set.Add(firstValue); // NOTE: This also performs a uniqueness check.
        }

        foreach (var secondValue in y)
        {
            l2++;
            second.Add(secondValue);
        }

        if (l1 != l2)
        {
            return false;
        }

        if (l1 == 0)
        {
            return true;
        }

        // The distinct items of both collections must match exactly, so {a, a} and {a, b} compare
        // unequal in either order.
        return set.SetEquals(second);
    }

    public int GetHashCode(IEnumerable<T> obj)
    {
        // Combines the total count with an order-independent hash of the distinct items, so equal
        // collections produce equal hash codes.
        var distinct = new HashSet<T>(_itemComparer);
        var count = 0;
        foreach (var value in obj)
        {
            count++;
            distinct.Add(value);
        }

        var hash = count;
        foreach (var value in distinct)
        {
            hash ^= value == null ? 0 : _itemComparer.GetHashCode(value);
        }

        return hash;
    }
}
