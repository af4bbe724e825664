using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.App;

/// <summary>
/// Any as a property, for the property patterns of the views (e.g. <c>ids is not { Any: true }</c>:
/// a null or empty sequence).
/// </summary>
public static class EnumerableAnyExtensions
{
    extension<T>(IEnumerable<T> source)
    {
        public bool Any => source.Any();
    }
}
