/*
 * Converts vertical release angle filters into expressions. For each facet group it hands the
 * releaseverticalangle keyword and the group to the shared double-range helper, which writes the
 * expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeVerticalReleaseAngleExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeVerticalReleaseAngleFilter>
    {
        protected override string ExpressionKeyword => ReleaseVerticalAngle;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
