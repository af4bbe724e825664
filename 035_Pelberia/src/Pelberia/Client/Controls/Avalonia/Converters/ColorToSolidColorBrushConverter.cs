using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// One-way converter that converts an Avalonia Color to an Avalonia SolidColorBrush.
    /// Supports Color values or valid color strings.
    /// </summary>
    public class ColorToSolidColorBrushConverter : IValueConverter
    {
        /// <summary>
        /// A string like "#80FF0000" parses with alpha first, giving half-transparent red.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Support Avalonia.Media.Color input type
            if (value is Color color)
            {
                return new SolidColorBrush(color);
            }

            // Support string input, including "#AARRGGBB"
            if (value is string s)
            {
                if (Color.TryParse(s, out var parsed))
                {
                    return new SolidColorBrush(parsed);
                }
            }

            // Null, unparseable strings and other types throw instead of returning UnsetValue, so
            // the binding source must always supply a colour.
            throw new ArgumentException("Value must be a Color or a valid color string.");
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
