/*
 * Converts a PitchSequenceFilter into pitch-number conditions, optionally widened to last pitches
 * and then restricted to one event type.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class PitchSequenceExpressionConverter : IDataFilterExpressionConverter<PitchSequenceFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PitchSequenceFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");
        var itemsExp = DataFilterStringExpression.Build<int>("pitchnumber", (from f in filter.AllFacets.Cast<ISelectableModel<int>>()
            where f.IsSelected
            select f.Model).ToArray());
        // AllLastPitches ORs a lastpitch-equals-true clause with the pitch numbers, so a last
        // pitch matches even when its number is not selected.
        if (filter.AllLastPitches)
        {
            itemsExp = DataFilterStringExpression.Or(DataFilterStringExpression.Build("lastpitch", "true", CompareOptions.Equal), itemsExp);
        }
        // With nothing to restrict, the empty text is returned without the eventtype clause.
        if (string.IsNullOrEmpty(itemsExp))
        {
            return (DataFilterStringExpression)itemsExp;
        }
        // The eventtype-equals-1 clause is ANDed last, so it applies to both the pitch-number and
        // the last-pitch alternatives.
        itemsExp = DataFilterStringExpression.And(DataFilterStringExpression.Build<int>("eventtype", 1, CompareOptions.Equal), itemsExp);
        return (DataFilterStringExpression)itemsExp;
    }
}
