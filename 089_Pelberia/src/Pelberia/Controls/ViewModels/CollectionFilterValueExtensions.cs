using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.ViewModels;

public static class CollectionFilterValueExtensions
{
    /// <summary>
    /// Whether an item passes the chosen filter values, given which of them it matches: it may match
    /// none of the excluded values, and of the included ones it must match any (Or) or all (And).
    /// With no included value chosen, only the exclusions apply.
    /// </summary>
    public static bool Conforms(this IList<CollectionFilterValue> filterValues, FilterOperatorOption option, Func<CollectionFilterValue, bool> matches)
    {
        if (filterValues.Where(v => v.IsExcluded).Any(matches))
            return false;

        var included = filterValues.Where(v => v.IsIncluded).ToList();
        if (included.Count == 0)
            return true;

        return option == FilterOperatorOption.And ? included.All(matches) : included.Any(matches);
    }
}
