/*
 * Gives a zone's content a top margin that depends on its column parity, so alternate columns sit
 * at different heights; a Triangle parameter disables this.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Controls.HeatMap.Converters;

public class HexagonOffsetConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if ((parameter is HeatMapShapeType type) && (type == HeatMapShapeType.Triangle))
            return new Thickness();

        if (value is HeatMapZone zone)
        {
            // Even columns move down by 4 and odd columns move up by 5. For example, column 3
            // gives a top margin of -5, and column -3 also gives -5, because the C# remainder
            // keeps the sign.
            int yOffset = zone.Cell.Col % 2 == 0 ? 4 : -5;
            return new Thickness(0, yOffset, 0, 0);
        }

        return new Thickness();
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
