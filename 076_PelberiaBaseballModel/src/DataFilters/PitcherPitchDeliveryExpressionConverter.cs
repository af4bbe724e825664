/*
 * Converts a pitch-delivery filter to a query string. An empty filter yields an empty string.
 * Otherwise the selected delivery values form one match, which is used alone, or, when pitchers
 * are selected, is ANDed with each pitcher clause and the clauses are ORed together.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class PitcherPitchDeliveryExpressionConverter : IDataFilterExpressionConverter<
    PitcherPitchDeliveryFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PitcherPitchDeliveryFilter filter,
        FilterExpressionContext context = FilterExpressionContext.Default)
    {
        return filter.IsEmpty ? string.Empty : GetMatchExpression(filter);
    }

    private static string GetMatchExpression(PitcherPitchDeliveryFilter filter)
    {
        // Any selected pitcher switches the result to the per-pitcher form built below.
        bool ignoreTacticsFilter = !filter.SelectedPitcherIds.IsEmpty();
        IEnumerable<string> tacticsExpr = default!;
        if (ignoreTacticsFilter)
        {
            tacticsExpr = filter.SelectedPitcherIds
                .Select(sf => "pitcher eq " + sf.ToId());
        }

        // Build PitchDelivery Expression
        int[] pitchDeliveries =
            [.. filter.AllFacets.Cast<ISelectableModel<PitchDelivery>>().Where(facet => facet.IsSelected).Select(facet => facet.Model).Cast<int>()];
        // The integer of each selected delivery is passed under the field name pitchdelivery.
        string pitchDeliveryExpr = DataFilterStringExpression.Build("pitchdelivery", [.. pitchDeliveries.Cast<int>()]);

        if (!ignoreTacticsFilter)
        {
            return pitchDeliveryExpr;
        }

        // With one pitcher P selected, the result is Or over a single And("pitcher eq P", delivery
        // match).
        return DataFilterStringExpression.Or(
            tacticsExpr.Select(fe => DataFilterStringExpression.And(fe, pitchDeliveryExpr)));
    }
}
