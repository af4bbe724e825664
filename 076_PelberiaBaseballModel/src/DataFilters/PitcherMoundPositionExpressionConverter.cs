/*
 * Builds the query expression for a mound-position filter. It returns an empty string for an empty
 * filter and otherwise matches the selected positions. When pitchers are selected, it ORs together
 * one "pitcher eq id AND positions" clause for each pitcher.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherMoundPositionExpressionConverter : IDataFilterExpressionConverter<
    PitcherMoundPositionFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PitcherMoundPositionFilter filter,
        FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(PitcherMoundPositionFilter filter)
    {
        bool ignoreTacticsFilter = !filter.SelectedPitcherIds.IsEmpty();
        IEnumerable<string> tacticsExpr = default!;
        if (ignoreTacticsFilter)
        {
            tacticsExpr = filter.SelectedPitcherIds
                .Select(sf => "pitcher eq " + sf.ToId());
        }

        // Build MoundPosition Expression
        int[] MoundPositions =
            [.. filter.AllFacets.Cast<ISelectableModel<MoundPosition>>().Where(facet => facet.IsSelected).Select(facet => facet.Model).Cast<int>()];
        // Selected facets are taken from AllFacets by IsSelected and passed as the integers of
        // their MoundPosition values.
        string MoundPositionExpr = DataFilterStringExpression.Build("moundposition", [.. MoundPositions.Cast<int>()]);

        if (!ignoreTacticsFilter)
        {
            return MoundPositionExpr;
        }

        // Each pitcher clause reuses the same position expression, so one selected pitcher gives a
        // single And term inside the Or.
        return DataFilterStringExpression.Or(
            tacticsExpr.Select(fe => DataFilterStringExpression.And(fe, MoundPositionExpr)));
    }
}
