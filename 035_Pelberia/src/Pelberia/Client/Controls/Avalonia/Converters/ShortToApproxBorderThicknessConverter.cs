/*
 * Turns a ushort outline thickness step into an Avalonia Thickness for a preview border, one way
 * only. The step first goes through TaggingOutlineThickness.ClampUiOutlineStep and is then mapped
 * by a fixed table.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// One-way preview-only converter from outline thickness step to approximate Avalonia border thickness.
    /// </summary>
    public class ShortToApproxBorderThicknessConverter : IValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is ushort step)
            {
                var clamped = TaggingOutlineThickness.ClampUiOutlineStep(step);

                // Steps 1 to 5 grow by half a unit from 1.0, so step 3 gives 2.0; step 0 gives no
                // border, and any other value gives 3.0.
                Thickness thickness = clamped switch
                {
                    0 => new Thickness(0),
                    1 => new Thickness(1.0),
                    2 => new Thickness(1.5),
                    3 => new Thickness(2.0),
                    4 => new Thickness(2.5),
                    5 => new Thickness(3.0),
                    _ => new Thickness(3.0)  // fallback for safety
                };

                return thickness;
            }

            // UnsetValue makes the binding act as if it produced no value, so the property keeps
            // its default.
            return AvaloniaProperty.UnsetValue;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
