/*
 * Combines multi-binding values with logical AND: the result is true only if every value is the
 * boxed bool true, and true for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace Pelberia.Editor.View.ValueConverters
{
    public class BooleanAndMultiConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            return values.All(k => k is true);
        }

    }
}
