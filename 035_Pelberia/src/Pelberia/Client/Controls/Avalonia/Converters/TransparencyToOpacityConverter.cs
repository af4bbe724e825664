/*
 * Converts a transparency number to an opacity number as 100 − transparency, and back the same
 * way.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// Converts a number representing Transparency into an Opacity Number.
    /// </summary>
    public class TransparencyToOpacityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Convert yields a double for double, float and int input; anything else, null
            // included, yields 100, the opacity of zero transparency.
            switch (value)
            {
                case double d:
                    return 100.0 - d;
                case float f:
                    return (double)(100.0f - f);
                case int i:
                    return 100.0 - i;
                default:
                    return 100.0;
            }
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Each matching branch unboxes the value as a double, so it must arrive as a boxed
            // double, and each returns a float whatever the target type. A target type not listed
            // returns 100 without reading the value.
            if (targetType == typeof(int) || targetType == typeof(int?))
            {
                return (float)(100.0 - (double) value!);
            }

            if (targetType == typeof(double) || targetType == typeof(double?))
            {
                return (float)(100.0 - (double)value!);
            }

            if (targetType == typeof(float) || targetType == typeof(float?))
            {
                return (float)(100.0 - (double)value!);
            }

            return 100.0f;
        }
    }
}
