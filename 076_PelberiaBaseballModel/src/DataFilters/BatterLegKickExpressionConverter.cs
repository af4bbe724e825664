using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Converts custom batter leg kick filters into Pelberia database expressions.
/// </summary>
public sealed class BatterLegKickExpressionConverter : IDataFilterExpressionConverter<BatterLegKickFilter, DataFilterStringExpression>
{
    /// <inheritdoc />
    public DataFilterStringExpression GetExpression(BatterLegKickFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // An empty filter yields an empty expression, so it adds no constraint to the query.
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    /// <summary>
    /// Gets a match expression for the specified batter leg kick filter.
    /// </summary>
    /// <param name="filter">The batter leg kick filter.</param>
    /// <returns>An expression of the batter leg kick filter values.</returns>
    private static string GetMatchExpression(BatterLegKickFilter filter)
    {
        // With no batters selected, the expression is the leg kick match alone and covers every
        // batter.
        var anyBatterSelected = !filter.SelectedBatterIds.IsEmpty();
        var batterLinqExpressions = anyBatterSelected ?
            filter.SelectedBatterIds.Select(sf => $"batter eq {sf.ToId()}") :
            null;

        // Each selected facet's enum value is cast to int, so the database must hold the numeric
        // enum values. Reordering or renumbering BatterLegKick changes the query.
        var batterLegKickExpr = DataFilterStringExpression.Build(
            "batterlegkick",
            filter.AllFacets.Cast<ISelectableModel<BatterLegKick>>().Where(facet => facet.IsSelected).Select(facet => facet.Model).Cast<int>().ToArray());

        // With batters selected, the result is an OR across batters of (batter AND leg kick). For
        // batters 7 and 9 that gives (batter eq 7 and K) or (batter eq 9 and K).
        return !anyBatterSelected ?
            batterLegKickExpr :
            DataFilterStringExpression.Or(batterLinqExpressions!.Select(fe => DataFilterStringExpression.And(fe, batterLegKickExpr)));
    }
}
