/*
 * Multi-binding converter that ORs together every boolean among the bound values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BooleanOrConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Non-bool entries are skipped, so an empty list or one with no bools yields false.
        return values.OfType<bool>().Any(b => b);
    }
}
