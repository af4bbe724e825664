/*
 * Measures a bound string's rendered width with an Arial SkiaSharp font, adds a fixed Offset, and
 * returns that as the result.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using SkiaSharp;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class TextWidthConverter : IValueConverter
{
    /// <summary>
    /// Added to every measured width and returned alone for empty text.
    /// </summary>
    public float Offset { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string text) return AvaloniaProperty.UnsetValue;

        // Only a boxed int parameter sets the size. A string such as "14" from markup is not an
        // int, so it falls back to 12.
        int fontSize = parameter is int i ? i : 12;
        // Empty text skips font creation and yields just the Offset as a float.
        if (string.IsNullOrEmpty(text))
        {
            return Offset;
        }

        // The typeface and font are created and disposed on every conversion.
        using var typeface = SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal);
        using var font = new SKFont(typeface, fontSize);
        // Example: text measuring 40 with an Offset of 8 gives 48.
        return font.MeasureText(text) + Offset;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
