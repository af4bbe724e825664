using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Turns an outline thickness step into the thickness of its small preview: no border at 0, a thin
/// one up to step 4 and a thicker one above, clamped there so large steps still fit the preview.
/// </summary>
public class UInt16ToBorderThicknessPreviewConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not ushort step)
        {
            return AvaloniaProperty.UnsetValue;
        }

        return step switch
        {
            0 => new Thickness(0),
            <= 4 => new Thickness(1),
            _ => new Thickness(2)
        };
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
