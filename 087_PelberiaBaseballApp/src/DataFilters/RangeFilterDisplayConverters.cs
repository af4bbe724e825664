/*
 * Supplies multi-value converters that turn a range bound and a has-data flag into display text,
 * showing "--" whenever the flag is false.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Controls.Converters;

namespace Pelberia.Baseball.App.DataFilters;

public static class RangeFilterDisplayConverters {
    /// <summary>
    /// Flooring keeps the shown minimum at or below the real value, using culture-independent
    /// digits; for example, 2.7 shows "2".
    /// </summary>
    public static IMultiValueConverter DoubleRangeMinimumText { get; } = new FuncValuesConverter<double, bool, string>(
        static (value, hasMetricData) => hasMetricData
            ? Math.Floor(value).ToString(CultureInfo.InvariantCulture)
            : "--");

    /// <summary>
    /// Ceiling rounds outward, so 7.2 shows "8" and the whole-number pair still encloses the range.
    /// </summary>
    public static IMultiValueConverter DoubleRangeMaximumText { get; } = new FuncValuesConverter<double, bool, string>(
        static (value, hasMetricData) => hasMetricData
            ? Math.Ceiling(value).ToString(CultureInfo.InvariantCulture)
            : "--");

    /// <summary>
    /// The time text arrives already formatted and is passed through unchanged when data exists.
    /// </summary>
    public static IMultiValueConverter TimeSpanSecondsRangeText { get; } = new FuncValuesConverter<string?, bool, string>(
        static (formattedValue, hasMetricData) => hasMetricData
            ? formattedValue!
            : "--");
}
