/*
 * Takes two bound solid brushes in a multi-binding and returns a new solid brush. Its color is the
 * first brush's color passed through MakeContrastedTo against the second, with 40 as the extra
 * argument.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Themes.Avalonia;
using Avalonia.Skia;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class ForegroundAndBackgroundToContrastedBrushConverter : IMultiValueConverter
    {
        public object? Convert(
            IList<object?> values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            // Validate incoming values as brushes
            if (values[0] is not ISolidColorBrush brush1)
                return null;

            // If either slot holds anything but a solid-color brush, null included, the result is
            // null instead of a brush.
            if (values[1] is not ISolidColorBrush brush2)
                return null;

            // Extract colors
            var c1 = brush1.Color.ToSKColor();
            var c2 = brush2.Color.ToSKColor();

            var contrast = c1.MakeContrastedTo(c2, 40f);

            // Output a new solid brush
            return new SolidColorBrush
            {
                Color = contrast.ToAvaloniaColor()
            };
        }
    }
}
