/*
 * Formats a double, float or int with a .NET numeric format string given as the converter
 * parameter, and parses edited text back into the bound numeric type.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class NumberToFormattedStringConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Extract numeric format (parameter == e.g. "0.#")
            var format = parameter as string;

            string result = string.Empty;

            // Example: 12.345 with "0.#" gives "12.3", and a null parameter gives the default
            // format. Any other input type, null included, is shown as zero in that format.
            // Formatting uses the current culture, not the culture argument.
            if (value is double d)
                result =  d.ToString(format);
            else if (value is float f)
                result = f.ToString(format);
            else if (value is int i)
                result = i.ToString(format);
            else
                result = 0.ToString(format);

            return result;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Explicit TwoWay numeric conversion
            if (targetType == typeof(int) || targetType == typeof(int?))
            {
                // Text that fails to parse becomes 0 rather than an error, so clearing the field
                // writes zero to the source.
                return int.TryParse(value?.ToString(), out int i) ? i : 0;
            }

            if (targetType == typeof(double) || targetType == typeof(double?))
            {
                return double.TryParse(value?.ToString(), out double d) ? d : 0;
            }

            if (targetType == typeof(float) || targetType == typeof(float?))
            {
                return float.TryParse(value?.ToString(), out float f) ? f : 0;
            }

            return 0;
        }
    }
}
