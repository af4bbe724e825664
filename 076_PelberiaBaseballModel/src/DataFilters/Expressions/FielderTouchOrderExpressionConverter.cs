/*
 * Converts a fielder touch-order filter into a "touches" match expression. It is empty when the
 * filter is empty; otherwise it holds the selected touch-order numbers, optionally paired with
 * each selected fielder id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class FielderTouchOrderExpressionConverter : IDataFilterExpressionConverter<FielderTouchOrderFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(FielderTouchOrderFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        return (DataFilterStringExpression)(filter.IsEmpty ? string.Empty : GetMatchExpression(filter));
    }

    private static string GetMatchExpression(FielderTouchOrderFilter filter)
    {
        IEnumerable<string> fielderExpressions = null;
        // SelectedFielderIds is read here and again by the deferred Select below, rather than
        // being copied to an array first as the position converter does.
        var hasFielders = !filter.SelectedFielderIds.IsEmpty();
        if (hasFielders)
        {
            fielderExpressions = filter.SelectedFielderIds.Select((EntityId sf) => "fielder eq " + sf.ToId());
        }
        var touchOrderExpr = DataFilterStringExpression.Build<int>("fieldertouchorder", filter.AllFacets.Cast<ISelectableModel<int>>().Where((ISelectableModel<int> facet) => facet.IsSelected).Select((ISelectableModel<int> facet) => facet.Model)
            .ToArray());
        if (!hasFielders)
        {
            return DataFilterStringExpression.Match("touches", [touchOrderExpr]);
        }
        // Each fielder clause is ANDed with the same touch-order clause and the pairs are ORed.
        // Fielders A and B with order 1 therefore match touches where (fielder A and order 1) or
        // (fielder B and order 1).
        return DataFilterStringExpression.Match("touches", new string[1]
        {
            DataFilterStringExpression.Or(from fe in fielderExpressions
                select DataFilterStringExpression.And(fe, touchOrderExpr))
        });
    }
}
