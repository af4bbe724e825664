/*
 * Two-way conversion between SkiaSharp's float SKSize and Avalonia's double Size, with an unset
 * value returned for inputs of the wrong type.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class SKSizeToSizeConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not SKSize skSize) return AvaloniaProperty.UnsetValue;

        // Width and height widen from float to double without loss.
        return new Size(skSize.Width, skSize.Height);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Size avSize) return AvaloniaProperty.UnsetValue;

        // Narrowing back to float can lose precision for large or fine-grained values.
        return new SKSize((float)avSize.Width, (float)avSize.Height);
    }
}
