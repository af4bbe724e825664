/*
 * Converts an SKSize into an Avalonia Rect anchored at the origin and converts a Rect's size back
 * to an SKSize.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class SkSizeToRectConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not SKSize skSize) return AvaloniaProperty.UnsetValue;

        // Both X and Y are fixed at 0; the size fills the rectangle.
        return new Rect(0, 0, skSize.Width, skSize.Height);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Any position in the Rect is dropped; only width and height, narrowed to float, survive.
        if (value is not Rect rect) return AvaloniaProperty.UnsetValue;

        return new SKSize((float)rect.Width, (float)rect.Height);
    }
}
