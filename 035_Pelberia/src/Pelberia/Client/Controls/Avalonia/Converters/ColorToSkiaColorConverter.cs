using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Skia;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// A converter which takes an <see cref="Color"/> value and converts it to a
    /// SkiaColor.  (Get it!  ha ha ha ha)
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class ColorToSkiaColorConverter : IValueConverter
    {
        /// <summary>
        /// The value must be an Avalonia Color; null or any other type throws on the unboxing cast.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Convert from ARGB order to RGBA order
            var color = (Color)value!;

            // SKColor's constructor takes (red, green, blue, alpha), so alpha moves from first to
            // last, e.g. ARGB 80,FF,00,00 becomes R FF, G 00, B 00, A 80.
            return new SKColor(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// The value must be an SKColor; null throws on the cast.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var color = (SKColor)value!;
            return Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }
    }
}
