/*
 * Turns a BatterHandsFilter into a string expression on hand position, optionally scoped to the
 * batters the parent filter selected.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class BatterHandsExpressionConverter : Expressions.IDataFilterExpressionConverter<BatterHandsFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(BatterHandsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // An empty filter produces an empty expression, which adds no condition.
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(BatterHandsFilter filter)
    {
        bool hasBatters = !filter.SelectedBatterIds.IsEmpty();
        IEnumerable<string> batterFilters = null;
        if (hasBatters)
        {
            batterFilters = filter.SelectedBatterIds
                .Select(sf => $"batter eq {sf.ToId()}");
        }

        // The selected hand positions go in as their integer enum values.
        string batterHandsExpr = DataFilterStringExpression.Build("handposition", filter.AllFacets
            .Cast<ISelectableModel<BatterHandsPosition>>()
            .Where(facet => facet.IsSelected)
            .Select(facet => facet.Model)
            .Cast<int>()
            .ToArray());

        if (!hasBatters)
            return batterHandsExpr;

        // Each batter gets its own clause joined by OR. For example, batters A and B give "(batter
        // eq A and hands) or (batter eq B and hands)". batterFilters is non-null only on this
        // path.
        return DataFilterStringExpression.Or(batterFilters.Select(fe => DataFilterStringExpression.And(fe, batterHandsExpr)), false);
    }
}
