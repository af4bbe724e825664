using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters;

// A two-way converter which takes as input a number representing transparency
// number and converts it to a string representing opacity formatted with a given parameter format.
// The numeric format is passed through 'parameter' (e.g. "0.#").

public class TransparencyNumberToOpacityFormattedStringConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Extract numeric format (parameter == e.g. "0.#")
        var format = parameter as string;

        // Opacity = 100 - transparency, e.g. transparency 30 with format "0.#" shows "70".
        string result = string.Empty;

        // Normalize to opacity = 100 - transparency
        if (value is double d)
            result = (100 - d).ToString(format);
        else if (value is float f)
            result = (100 - f).ToString(format);
        else if (value is int i)
            result = (100 - i).ToString(format);
        else
            result = 100.ToString(format); // Transparency zero -> opacity 100

        return result;
    }

    /// <inheritdoc />
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Explicit TwoWay numeric conversion
        if (targetType == typeof(int) || targetType == typeof(int?))
        {
            // The parsed opacity is turned back into transparency; unparseable text gives 100,
            // which is fully transparent.
            return int.TryParse(value?.ToString(), out int i) ? 100 - i : 100;
        }

        if (targetType == typeof(double) || targetType == typeof(double?))
        {
            return double.TryParse(value?.ToString(), out double d) ? 100 - d : 100;
        }

        if (targetType == typeof(float) || targetType == typeof(float?))
        {
            return float.TryParse(value?.ToString(), out float f) ? 100 - f : 100;
        }

        // Other target types get int 100, meaning full transparency.
        return 100;
    }
}
