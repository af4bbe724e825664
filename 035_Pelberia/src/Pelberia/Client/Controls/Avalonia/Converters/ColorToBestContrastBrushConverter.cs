using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Skia;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// Selects best-contrast brush from Black and White for the incoming Color value.
    /// </summary>
    public class ColorToBestContrastBrushConverter : IValueConverter
    {
        /// <summary>
        /// Non-Color values, including null, give a black brush rather than throwing, so a broken
        /// binding still shows readable text.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Validate the incoming value
            if (value is not Color color)
            {
                // If the value isn't a Color, fall back to black
                return Brushes.Black;
            }

            // Only pure black or pure white is returned, so the brush always stays fully opaque
            // whatever the input colour's alpha is.
            var best = color.ToSKColor().ChooseBestContrastColor(SkiaSharp.SKColors.Black, SkiaSharp.SKColors.White);

            // Channels are copied one by one because SKColor stores them in a different order from
            // Avalonia's Color.
            var b = new SolidColorBrush(Color.FromArgb(best.Alpha, best.Red, best.Green, best.Blue));

            return b;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Not supported
            throw new NotSupportedException();
        }
    }
}
