/*
 * Turns a fielder fielding-type filter into a query expression matched against an event's touches.
 * An empty filter yields an empty expression. Otherwise the selected fielding types are combined
 * inside a single touches match, paired with each selected fielder when there are any.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderFieldingTypeExpressionConverter : IDataFilterExpressionConverter<FielderFieldingTypeFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(FielderFieldingTypeFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // No selection means no constraint, so an empty expression is returned instead of a
        // touches match.
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(FielderFieldingTypeFilter filter)
    {
        bool hasFielders = !filter.SelectedFielderIds.IsEmpty();

        IEnumerable<string>? fielderExpressions = null;
        if (hasFielders)
        {
            // This query is deferred and yields one fielder equality term per selected fielder id;
            // each term is later paired with the same fielding-type term.
            fielderExpressions = filter.SelectedFielderIds.Select(sf => $"fielder eq {sf.ToId()}");
        }
        var fieldingTypeExpr = DataFilterStringExpression.Build<int>
        (
            "fieldingtype",
            filter.AllFacets
              .Cast<ISelectableModel<FieldingType>>()
              .Where(facet => facet.IsSelected)
              .Select(facet => facet.Model)
              .Cast<int>()
              .ToArray()
        );

        if (!hasFielders)
        {
            return DataFilterStringExpression.Match("touches", [fieldingTypeExpr]);
        }

        return DataFilterStringExpression.Match
        (
            "touches",
            [
                DataFilterStringExpression.Or
                (
                    fielderExpressions!.Select
                    (
                        fe => DataFilterStringExpression.And([fe, fieldingTypeExpr])
                    ),
                    enclose: false
                ),
            ]
        );
    }
}
