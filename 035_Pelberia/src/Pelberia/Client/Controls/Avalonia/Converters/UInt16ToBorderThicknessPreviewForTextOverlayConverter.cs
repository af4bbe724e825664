using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// Converts a <see cref="UInt16"/> (representing an outline thickness step from 0–…)
    /// into an Avalonia <see cref="Thickness"/> suitable for previewing 
    /// outline/border thickness on text overlays.
    /// </summary>
    public class UInt16ToBorderThicknessPreviewForTextOverlayConverter : IValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Unlike the clamped preview converter, any step above 10 maps to 3, so large steps
            // are accepted.
            if (value is ushort step)
            {
                // Zero returns 0 thickness
                var thickness = step switch
                {
                    <= 0 => new Thickness(0),
                    <= 4 => new Thickness(1),   // Up to step 4 keeps thinnest border
                    <= 10 => new Thickness(2),  // Steps 5-10 are a bit thicker
                    _ => new Thickness(3)       // Steps >10 increase thickness
                };
                return thickness;
            }

            // Non-ushort input returns UnsetValue so the default thickness stays.
            return AvaloniaProperty.UnsetValue;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
