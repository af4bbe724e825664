/*
 * Multi-binding converter that yields false only when the second bound value is the last item of
 * the enumerable bound first.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data.Converters;
using DynamicData;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class LastItemToFalseConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Indexes 0 and 1 are read directly, so fewer than two values throws. A non-enumerable
        // first value or a null item gives true.
        if (values[0] is not IEnumerable<object?> list || values[1] is null)
        {
            return true;
        }
        
        // The list is enumerated twice, once to find the item and once to count it. Example: in a
        // three-item list, the item at index 2 gives 2 == 2, which is false.
        return list.IndexOf(values[1]!) != list.Count() - 1;
    }

    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
