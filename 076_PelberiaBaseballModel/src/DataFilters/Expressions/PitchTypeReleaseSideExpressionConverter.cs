/*
 * Converts release-side filters into expressions. For each facet group it hands the
 * pitchreleaseside keyword and the group to the shared double-range helper, which writes the
 * expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeReleaseSideExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeReleaseSideFilter>
    {
        protected override string ExpressionKeyword => PitchReleaseSide;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
