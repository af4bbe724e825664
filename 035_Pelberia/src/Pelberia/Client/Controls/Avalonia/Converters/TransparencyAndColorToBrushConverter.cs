/*
 * Builds a solid brush from an SKColor and a transparency percentage, keeping the color's RGB and
 * replacing its alpha.
 */
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Skia;
using SkiaSharp;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class TransparencyAndColorToBrushConverter : IMultiValueConverter
    {
        public object? Convert(
            IList<object?> values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            // DoNothing leaves the target's current value in place while either input is still
            // missing.
            if (values.Count < 2 || values[0] == null || values[1] == null)
                return BindingOperations.DoNothing;

            if (values[0] is float inValue
                && values[1] is SKColor inBrush)
            {
                var color = inBrush;
                // Transparency is read as a percentage: 0 gives alpha 255, 25 gives 75/100×255 =
                // 191.25, cut to 191, and 100 gives 0.
                var alpha = (byte) ((100 - inValue) / 100f * 255);

                var outBrush = new SolidColorBrush(
                    new Color(alpha, color.Red, color.Green, color.Blue));

                return outBrush;
            }

            return BindingOperations.DoNothing;
        }
    }
}
