/*
 * Turns a bound collection into a bool for visibility: with ShowWhenAny true it is true when the
 * collection has items, and with it false it is true when the collection is empty.
 */
using System;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class ItemsCountToVisibilityConverter : IValueConverter
{
    public bool ShowWhenAny { get; set; } = true;

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            // Null counts as an empty collection, so it gives false by default.
            return !ShowWhenAny;
        }

        if (value is System.Collections.IEnumerable enumerable)
        {
            return ShowWhenAny ? enumerable.Any() : !enumerable.Any();
        }

        // Non-null values that are not IEnumerable throw ArgumentException.
        throw new ArgumentException("value type is not supported.");
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
