/*
 * Picks a label brush from two bound values: the item's foreground, or a new black brush when the
 * second value equals false; a null list or any count other than two gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace TelvaRia.Controls.HeatMap.Converters;

public class ZoneLabelsForegroundConverter : IMultiValueConverter
{
    /// <param name="values">The item foreground and DisplayAllCellsSummaryValues.</param>
    public object? Convert(IList<object?>? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values == null || values.Count() != 2)
            return null;

        if (!object.Equals(values[1], false))
        {
            return values[0];
        }

        return new SolidColorBrush { Color = Colors.Black };
    }
}
