/*
 * Reports whether a bound SKColor equals SKColors.Transparent, for driving UI state. Non-colors,
 * including null, give false.
 */
using System.Globalization;

using Avalonia.Data.Converters;

using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class SkiaColorToIsTransparentConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is SKColor colorValue)
        {
            // This uses SKColor equality, so only an exact match returns true.
            return colorValue == SKColors.Transparent;
        }

        return false;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
