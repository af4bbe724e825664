/*
 * Turns a leg-kick filter into a query string. The result is empty when the filter is empty and
 * otherwise matches the selected leg-kick values. When pitchers are selected, that match is paired
 * with each pitcher and the pairs are joined with OR.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherLegKickExpressionConverter : IDataFilterExpressionConverter<
    PitcherLegKickFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PitcherLegKickFilter filter,
        FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(PitcherLegKickFilter filter)
    {
        // Set whenever any pitcher is selected, and tacticsExpr is read only in that case.
        bool ignoreTacticsFilter = !filter.SelectedPitcherIds.IsEmpty();
        IEnumerable<string> tacticsExpr = default!;
        if (ignoreTacticsFilter)
        {
            tacticsExpr = filter.SelectedPitcherIds
                .Select(sf => "pitcher eq " + sf.ToId());
        }

        // Build LegKick Expression
        int[] LegKicks =
            [.. filter.AllFacets.Cast<ISelectableModel<PitcherLegKick>>().Where(facet => facet.IsSelected).Select(facet => facet.Model).Cast<int>()];
        // Each selected facet's enum value goes into the expression as its integer, not its name.
        string LegKickExpr = DataFilterStringExpression.Build("pitcherlegkick", [.. LegKicks.Cast<int>()]);

        if (!ignoreTacticsFilter)
        {
            return LegKickExpr;
        }

        // With pitchers A and B selected, this gives Or(And("pitcher eq A", legkick), And("pitcher
        // eq B", legkick)).
        return DataFilterStringExpression.Or(
            tacticsExpr.Select(fe => DataFilterStringExpression.And(fe, LegKickExpr)));
    }
}
