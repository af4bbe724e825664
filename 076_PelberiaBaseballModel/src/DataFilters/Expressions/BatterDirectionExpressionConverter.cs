/*
 * Gives the range converter the hitexitdirectionangle keyword, rounding values to whole numbers
 * (12.5 becomes 12) in invariant culture.
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterDirectionExpressionConverter : RangeFilterExpressionConverter<BatterDirectionFilter, double>
{
    protected override string ExpressionKeyword => "hitexitdirectionangle";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString(CultureInfo.InvariantCulture);
    }
}
