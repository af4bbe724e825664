/*
 * Suggests the signed-in user as the filter value. When a user context resolves and is
 * authenticated, the first value whose DisplayValue equals the user's FullName is returned on its
 * own; otherwise, or with no match, the result is empty.
 */
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.View.Utilities;

public class CreatorFilterSuggestedValuesProvider : IFilterSuggestedValuesProvider
{
    public IEnumerable<CollectionFilterValue> GetSuggestedValue(IEnumerable<CollectionFilterValue> values)
    {
        var userContext = DependencyResolver.Get<IUserContext>();
        // Null when there is no user context or nobody is authenticated; nothing is
        // suggested then.
        string? userName = userContext != null ? userContext.IsAuthenticated ? userContext.Current!.FullName : null : null;
        var foundValue = userName == null ? null : values.FirstOrDefault(v => v.DisplayValue == userName);
        if (foundValue != null) return new CollectionFilterValue[]{foundValue};
        return Enumerable.Empty<CollectionFilterValue>();
    }
}
