/*
 * Converts spin-rate filters using the spinrate keyword and leaves all expression building to the
 * base converter.
 */
using static Pelberia.Baseball.Model.DataFilters.Expressions.ExpressionKeywords;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeSpinRateExpressionConverter : PitchTypeExpressionConverterBase<PitchTypeSpinRateFilter>
    {
        protected override string ExpressionKeyword => SpinRate;
    }
}
