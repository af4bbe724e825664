using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Layout;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Maps each VerticalAlignment to a configurable int; the four values default to zero until set, so
/// all alignments collapse to 0 if none are assigned.
/// </summary>
public class VerticalAlignmentToIntConverter : IValueConverter
{
    public int Top { get; set; }

    public int Center { get; set; }

    public int Bottom { get; set; }

    public int Stretch { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is VerticalAlignment alignment)
            return alignment switch
            {
                VerticalAlignment.Top => Top,
                VerticalAlignment.Center => Center,
                VerticalAlignment.Bottom => Bottom,
                VerticalAlignment.Stretch => Stretch,
                _ => AvaloniaProperty.UnsetValue
            };

        // Non-alignment input, including null, yields UnsetValue so the binding falls back to its
        // default.
        return AvaloniaProperty.UnsetValue;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
