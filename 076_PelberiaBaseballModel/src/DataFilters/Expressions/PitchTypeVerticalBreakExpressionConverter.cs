/*
 * Converts vertical break filters into expressions. For each facet group it hands the breaky
 * keyword and the group to the shared double-range helper, which writes the expression text.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeVerticalBreakExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeVerticalBreakFilter>
    {
        protected override string ExpressionKeyword => VerticalBreak;

        protected override string GetExpression(PitchTypeFilterFacetGroup<double> group)
        {
            return PitchTypeFilterDoubleExpressionConverter.GetPitchTypeDoubleExpression(ExpressionKeyword, group);
        }
    }
}
