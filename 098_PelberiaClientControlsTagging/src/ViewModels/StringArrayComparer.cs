/*
 * Compares string arrays element by element and in order, so {"a","b"} equals {"a","b"} but not
 * {"b","a"}.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

using System.Collections;
using System.Collections.Generic;

public class StringArrayComparer : IEqualityComparer<string[]>
{
    public bool Equals(string[]? x, string[]? y)
    {
        if (x == null && y == null)
        {
            return true;
        }

        if (x == null || y == null)
        {
            return false;
        }

        if (x.Length != y.Length)
        {
            return false;
        }

        for (var i = 0; i < x.Length; i++)
        {
            if (!x[i].Equals(y[i]))
            {
                return false;
            }
        }

        return true;
    }

    public int GetHashCode(string[] obj)
    {
        // Uses the array's structural hash over its elements, so arrays that are equal under
        // Equals get equal hashes. A null array hashes to -1.
        return obj == null ? -1 : ((IStructuralEquatable)obj).GetHashCode(EqualityComparer<string>.Default);
    }
}
