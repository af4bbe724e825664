/*
 * Gives the range converter the hitspinrate keyword and writes each value rounded to the nearest
 * whole number.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterHitSpinRateExpressionConverter : RangeFilterExpressionConverter<BatterHitSpinRateFilter, double>
{
    protected override string ExpressionKeyword => "hitspinrate";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString();
    }
}
