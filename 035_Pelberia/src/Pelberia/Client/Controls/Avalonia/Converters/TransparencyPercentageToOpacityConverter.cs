/*
 * Turns a transparency percentage into an Avalonia opacity fraction, between 0 and 1 for values
 * from 0 to 100, one way only.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class TransparencyPercentageToOpacityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            switch (value)
            {
                case double d:
                    // Example: transparency 30 gives (100 − 30) / 100 = 0.7. A float input returns
                    // a float, while double and int inputs return a double.
                    return (100.0 - d) / 100.0;
                case float f:
                    return (100.0f - f) / 100.0f;
                case int i:
                    return (100.0 - i) / 100.0;
                default:
                    // Other types, null included, give UnsetValue.
                    return AvaloniaProperty.UnsetValue;
            }
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
