/*
 * Turns several bound values into an opacity: 1 when any value is a true bool, otherwise 0. Values
 * that are not bools are ignored.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelberia.Client.Controls.Avalonia.Converters;

public class BoolOrToOpacityConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        return values.OfType<bool>().Any(value => value) ? 1d : 0d;
    }
}
