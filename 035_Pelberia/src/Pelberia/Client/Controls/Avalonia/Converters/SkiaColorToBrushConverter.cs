/*
 * Wraps an SKColor in an Avalonia solid brush, and turns a solid brush back into an SKColor.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Skia;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    public class SkiaColorToBrushConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is SKColor skColor)
            {
                // The channels are copied one by one because FromArgb takes alpha first while
                // SKColor keeps it last; for example, half-transparent red keeps alpha 128 in
                // both.
                return new SolidColorBrush
                {
                    Color = Color.FromArgb(
                        skColor.Alpha,
                        skColor.Red,
                        skColor.Green,
                        skColor.Blue)
                };
            }

            // Input that is not an SKColor, null included, gives UnsetValue, so the target falls
            // back to its default.
            return AvaloniaProperty.UnsetValue;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var brush = (SolidColorBrush) value!;
            return brush.Color.ToSKColor();
        }
    }
}
