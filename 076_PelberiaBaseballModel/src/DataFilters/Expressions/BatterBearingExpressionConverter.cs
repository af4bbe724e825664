/*
 * Gives the range converter the hitbearing keyword and formats each value as a whole number in
 * invariant culture.
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterBearingExpressionConverter : RangeFilterExpressionConverter<BatterBearingFilter, double>
{
    protected override string ExpressionKeyword => "hitbearing";

    protected override string FormatValue(double value)
    {
        return Math.Round(value).ToString(CultureInfo.InvariantCulture);
    }
}
