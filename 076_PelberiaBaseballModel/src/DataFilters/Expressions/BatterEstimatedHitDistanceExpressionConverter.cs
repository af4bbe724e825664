/*
 * Gives the range converter the hitdistancefeet keyword and writes each value rounded to a whole
 * number in current culture.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterEstimatedHitDistanceExpressionConverter : RangeFilterExpressionConverter<BatterEstimatedHitDistanceFilter, double>
{
    protected override string ExpressionKeyword => "hitdistancefeet";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString();
    }
}
