/*
 * Lets the second bound value through only when the first value is a bool equal to ShowSingle. Two
 * instances with opposite ShowSingle values therefore never both pass a value.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TelvaRia.App.Converters;

public class FiltersTooltipDataConverter : IMultiValueConverter
{
    public bool ShowSingle { get; set; }

    // first value should be IsSingle or IsMultiple: bool
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Exactly two non-null values are required. Example: with ShowSingle false, [false, text]
        // returns text, while [true, text] or [null, text] returns null.
        if (values.Count(v => v != null) != 2)
        {
            return null;
        }

        var s = values.First();
        var isSingleShown = s is bool b
                            && b == ShowSingle;

        if (!isSingleShown)
        {
            return null;
        }

        return values.ElementAt(1);
    }
}
