/*
 * Orders arbitrary values in either direction. Two IComparable values use CompareTo, negated when
 * descending. A null sorts first when ascending and last when descending. Two values of the same
 * non-comparable type count as equal, and any other pair throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Controls;

public class ValueComparer : IComparer, IComparer<object>
{
    public bool Ascending { get; set; }

    public ValueComparer(bool ascending = true)
    {
        Ascending = ascending;
    }

    public int Compare(object? x, object? y)
    {
        if (x is IComparable currentComparable &&
            y is IComparable otherComparable)
        {
            if (!Ascending)
                return -currentComparable.CompareTo(otherComparable);

            return currentComparable.CompareTo(otherComparable);
        }

        // Example: ascending, Compare(null, 5) gives -1, so nulls lead; descending turns this into
        // 1.
        if (x is null && y is not null)
        {
            if (!Ascending)
                return 1;

            return -1;
        }

        if (x is not null && y is null)
        {
            if (!Ascending)
                return -1;

            return 1;
        }

        if (x is null && y is null)
        {
            return 0;
        }

        if (x!.GetType() == y!.GetType())
        {
            // When the type is the same and an object type is comparable,
            // then it should not end up here in execution.
            return 0;
        }

        throw new Exception("Values not comparable.");
    }
}
