/*
 * Multi-binding converter that yields true unless some bound bool is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace TelvaRia.Controls.Converters;

public class AndBoolConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Non-bool values are skipped, so an empty list gives true.
        return !values.OfType<bool>().Any(p => !p);
    }
}
