/*
 * Turns a HeatMapShapeType into a display label: Circle gives "Circles" and Hexagon gives
 * "Hexagons". Any other enum value, null or a non-enum input gives null, and converting back
 * throws NotSupportedException.
 */
using Avalonia.Data.Converters;
using System;

using System.Globalization;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap.Converters
{
    public class HeatMapShapeTypeToStringConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is HeatMapShapeType)
            {
                switch ((HeatMapShapeType)value)
                {
                    case HeatMapShapeType.Circle:
                        return "Circles";
                    case HeatMapShapeType.Hexagon:
                        return "Hexagons";
                }
            }

            return null;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
