/*
 * Converts tilt filters, whose ranges are time spans, using the tilt keyword.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeTiltExpressionConverter : PitchTypeTimeSpanExpressionConverterBase<PitchTypeTiltFilter>
    {
        protected override string ExpressionKeyword => ExpressionKeywords.Tilt;
    }
}
