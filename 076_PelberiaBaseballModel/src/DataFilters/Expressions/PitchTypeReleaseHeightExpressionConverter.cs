/*
 * Converts release-height filters into expressions. For each facet group it hands the
 * pitchreleaseheight keyword and the group to the shared double-range helper, which writes the
 * expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal class PitchTypeReleaseHeightExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeReleaseHeightFilter>
    {
        protected override string ExpressionKeyword => PitchReleaseHeight;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
