/*
 * Gives the range converter the distancelasttracked keyword and writes each value rounded to the
 * nearest whole number.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterLastTrackedDistanceExpressionConverter : RangeFilterExpressionConverter<BatterLastTrackedDistanceFilter, double>
{
    protected override string ExpressionKeyword => "distancelasttracked";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString();
    }
}
