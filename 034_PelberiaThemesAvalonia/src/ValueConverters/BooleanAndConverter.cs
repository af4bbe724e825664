/*
 * Multi-binding converter that ANDs together every boolean among the bound values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BooleanAndConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        // Non-bool entries are skipped, so an empty list or one with no bools yields true.
        return values.OfType<bool>().All(value => value);
    }
}
