using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class WidthToCornerRadiusConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Unboxes directly, so the bound value must be a double; null or another type throws.
        var width = (double)value;
        // Half the width makes fully rounded ends, e.g. width 40 gives radius 20; NaN width before
        // layout gives square corners.
        return new CornerRadius(double.IsNaN(width) ? 0 : width * 0.5);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
