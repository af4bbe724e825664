/*
 * Gives the range converter the launchangle keyword and formats each value as a whole number in
 * invariant culture.
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterLaunchAngleExpressionConverter : RangeFilterExpressionConverter<BatterLaunchAngleFilter, double>
{
    protected override string ExpressionKeyword => "launchangle";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString(CultureInfo.InvariantCulture);
    }
}
