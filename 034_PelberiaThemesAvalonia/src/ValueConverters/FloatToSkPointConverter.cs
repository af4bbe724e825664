/*
 * Maps an SKPoint to its X coordinate and maps a double back to a point with both coordinates
 * equal.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class FloatToSkPointConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only X is read, so Y is lost in this direction.
        return ((SKPoint)value!).X;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The value must be a boxed double or the cast throws. Example: 2.5 becomes SKPoint(2.5,
        // 2.5).
        float coord = (float)((double)value!);
        return new SKPoint(coord, coord);
    }
}
