/*
 * Converts time-to-home-plate filters. It reuses the time-span base but writes each bound as a
 * plain millisecond count instead of a clock time.
 */
using System.Globalization;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class PitchTypeTimeToHomePlateExpressionConverter : PitchTypeTimeSpanExpressionConverterBase<PitchTypeTimeToHomePlateFilter>
    {
        protected override string ExpressionKeyword => ExpressionKeywords.PitchTimeToHomePlate;

        protected override string TimeSpanMinFormat(RangeFilterFacet<TimeSpan> f)
        {
            return FormatValue(f.Minimum) ?? "";
        }

        protected override string TimeSpanMaxFormat(RangeFilterFacet<TimeSpan> f)
        {
            return FormatValue(f.Maximum) ?? "";
        }

        private string FormatValue(TimeSpan value)
        {
            //Value is passed as milliseconds
            return Math.Round(value.TotalMilliseconds, 6).ToString(CultureInfo.InvariantCulture);
        }
    }
}
