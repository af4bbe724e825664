/*
 * Converts between a transparency percentage and an opacity percentage, both on a 0 to 100 scale,
 * using opacity = 100 − transparency.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class TransparencyPercentageToOpacityPercentageConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Convert always returns a double, whatever numeric type came in; for example, float
            // 40 gives 60.0.
            switch (value)
            {
                case double d:
                    return 100.0 - d;
                case float f:
                    return (double)(100.0f - f);
                case int i:
                    return 100.0 - i;
                default:
                    // Unsupported input is treated as 0 transparency, which means 100 opacity.
                    return 100.0;
            }
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // ConvertBack always returns a float, and input it cannot read, null included, becomes
            // transparency 0, that is, fully opaque.
            switch (value)
            {
                case double d:
                    return (float)(100.0 - d);
                case float f:
                    return 100.0f - f;
                case int i:
                    return 100.0f - i;
                default:
                    return 0.0f;
            }
        }
    }
}
