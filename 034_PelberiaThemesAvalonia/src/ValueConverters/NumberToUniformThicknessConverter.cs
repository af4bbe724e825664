/*
 * One-way converter that turns a bound number into a Thickness with the same width on all four
 * sides.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Accepts double, float, uint, int, ushort and short values.
/// </summary>
public class NumberToUniformThicknessConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the six listed numeric types convert, each widened to double. Example: 2 gives
        // Thickness(2). A long, decimal or byte leaves the target unset.
        return value switch
        {
            double width => new Thickness(width),
            float width => new Thickness(width),
            uint width => new Thickness(width),
            int width => new Thickness(width),
            ushort width => new Thickness(width),
            short width => new Thickness(width),
            _ => AvaloniaProperty.UnsetValue
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
