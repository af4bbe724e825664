/*
 * Gives the range converter the hangtime keyword and writes a TimeSpan as milliseconds rounded to
 * six decimals, so 4.25 seconds becomes "4250".
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BatterHangTimeExpressionConverter : RangeFilterExpressionConverter<BatterHangTimeFilter, TimeSpan>
{
    protected override string ExpressionKeyword => "hangtime";

    protected override string FormatValue(TimeSpan value)
    {
        return Math.Round(value.TotalMilliseconds, 6).ToString(CultureInfo.InvariantCulture);
    }
}
