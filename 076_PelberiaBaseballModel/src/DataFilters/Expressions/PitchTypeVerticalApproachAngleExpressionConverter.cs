/*
 * Converts vertical approach angle filters into expressions. For each facet group it hands the
 * verticalapproachangle keyword and the group to the shared double-range helper, which writes the
 * expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeVerticalApproachAngleExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeVerticalApproachAngleFilter>
    {
        protected override string ExpressionKeyword => VerticalApproachAngle;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
