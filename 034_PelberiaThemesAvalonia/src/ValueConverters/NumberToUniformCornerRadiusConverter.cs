/*
 * One-way converter that turns a bound number into a CornerRadius with the same radius on all four
 * corners.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Accepts double, float, uint, int, ushort and short values.
/// </summary>
public class NumberToUniformCornerRadiusConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the six listed numeric types convert, each widened to double. Example: 4 gives
        // CornerRadius(4). A long, decimal or byte leaves the target unset.
        return value switch
        {
            double width => new CornerRadius(width),
            float width => new CornerRadius(width),
            uint width => new CornerRadius(width),
            int width => new CornerRadius(width),
            ushort width => new CornerRadius(width),
            short width => new CornerRadius(width),
            _ => AvaloniaProperty.UnsetValue
        };
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
