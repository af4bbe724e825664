using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using SkiaSharp;
using Avalonia.Data;
using Avalonia;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// A converter which takes an <see cref="SKColor"/> value and converts it to a
    /// Color.  (Get it!  ha ha ha ha)
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class SkiaColorToColorConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Convert from RGBA order to ARGB order
            if (value == null)
            {
                // Null gives opaque black; any other non-SKColor value throws on the cast.
                return Colors.Black;
            }

            var color = (SKColor)value!;

            // Alpha moves from last place to first, e.g. SKColor R FF, G 00, B 00, A 80 becomes
            // ARGB 80,FF,00,00.
            return Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null or non-Color values throw on the unboxing cast.
            var color = (Color)value!;
            return new SKColor(color.R, color.G, color.B, color.A);
        }
    }
}
