/*
 * Multi-binding converter that reports whether all bound values are equal, with an optional
 * inversion of the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data.Converters;
using System.Globalization;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class EqualityToBoolMultiConverter : IMultiValueConverter
{
    /// <summary>
    /// Flips only the final comparison; the early false returns for a null or single-item list are
    /// not inverted.
    /// </summary>
    public bool Invert { get; set; }

    public object? Convert(IList<object?>? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values == null)
        {
            return false;
        }

        // A lone value is treated as not equal, even though it trivially matches itself.
        if (values.Count == 1)
        {
            return false;
        }

        // Each value is compared to the first with object.Equals, so boxed numbers compare by
        // value. An empty list gives true through All.
        bool isEqual = values.All(o => Equals(values[0], o));
        return Invert ? !isEqual : isEqual;
    }
}
