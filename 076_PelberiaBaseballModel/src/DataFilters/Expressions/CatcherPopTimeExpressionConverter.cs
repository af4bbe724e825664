/*
 * Converts a catcher pop time range to "catcherpoptime" bounds, each written as total milliseconds
 * rounded to six decimals, for example 1.95 s becoming "1950".
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class CatcherPopTimeExpressionConverter : RangeFilterExpressionConverter<CatcherPopTimeFilter, TimeSpan>
{
    protected override string ExpressionKeyword { get; } = "catcherpoptime";

    protected override string? FormatValue(TimeSpan value)
    {
        return Math.Round(value.TotalMilliseconds, 6).ToString(CultureInfo.InvariantCulture);
    }
}
