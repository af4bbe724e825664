/*
 * Converts spin-axis filters into expressions. For each facet group it hands the spinaxis keyword
 * and the group to the shared double-range helper, which writes the expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeSpinAxisExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeSpinAxisFilter>
    {
        protected override string ExpressionKeyword => SpinAxis;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
