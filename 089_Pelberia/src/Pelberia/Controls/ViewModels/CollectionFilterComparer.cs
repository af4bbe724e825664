/*
 * Sorts filter values for display: values with an Order come first, ranked by that Order, then
 * empty values, then the rest by DisplayValue string comparison. Null entries and null display
 * values sort before all others.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Controls.ViewModels;

internal class CollectionFilterComparer : IComparer<CollectionFilterValue>
{
    public int Compare(CollectionFilterValue? x, CollectionFilterValue? y)
    {
        if (x is null && y is null) return 0;
        if (x is null) return -1;
        if (y is null) return 1;

        // Example: Orders 2 and 5 give -1 whatever the display text is.
        if (x.Order is not null && y.Order is not null)
            return x.Order.Value.CompareTo(y.Order.Value);

        if (x.Order is not null)
            return -1;

        if (y.Order is not null)
            return 1;

        if (x.IsEmpty && y.IsEmpty) return 0;
        if (x.IsEmpty) return -1;
        if (y.IsEmpty) return 1;

        if (x.DisplayValue is null && y.DisplayValue is null) return 0;
        if (x.DisplayValue is null) return -1;
        if (y.DisplayValue is null) return 1;

        return x.DisplayValue.CompareTo(y.DisplayValue);
    }
}
