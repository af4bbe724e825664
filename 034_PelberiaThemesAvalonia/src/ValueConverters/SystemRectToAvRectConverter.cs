/*
 * Two-way conversion between System.Drawing's integer Rectangle and Avalonia's double Rect,
 * rounding on the way back.
 */
using System;
using System.Drawing;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class SystemRectToAvRectConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Integer coordinates convert to double exactly.
        return value is not Rectangle systemRectangle
            ? AvaloniaProperty.UnsetValue
            : new Rect(systemRectangle.X, systemRectangle.Y, systemRectangle.Width, systemRectangle.Height);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Each field is rounded on its own, with midpoints away from zero: 2.5 becomes 3 and -2.5
        // becomes -3. Because width is rounded separately, X 0.5 and width 0.5 become X 1 and
        // width 1, which moves the right edge from 1 to 2.
        return value is not Rect rect
            ? AvaloniaProperty.UnsetValue
            : new Rectangle((int)Math.Round(rect.X, MidpointRounding.AwayFromZero),
                (int)Math.Round(rect.Y, MidpointRounding.AwayFromZero),
                (int)Math.Round(rect.Width, MidpointRounding.AwayFromZero),
                (int)Math.Round(rect.Height, MidpointRounding.AwayFromZero));
    }
}
