/*
 * Multi-binding converter that yields true when at least one bound value is a bool true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class OrBoolConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Non-bool values are ignored, so an empty list gives false.
        return values.OfType<bool>().Any(value => value);
    }
}
