/*
 * Picks a grid header's horizontal alignment from two bound values: a header descriptor and a
 * fallback alignment.
 */
using System;
using System.Collections.Generic;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using TelvaRia.App.Views.Shared;

namespace TelvaRia.App.Converters;

public class GridHeaderHorizontalAlignmentConverter : IMultiValueConverter
{
    public object? Convert(IList<object?>? values, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // without a default value for the HorizontalAlignment the header is centered
        if (values is null || values.Count != 2 || values[1] is not HorizontalAlignment horizontalAlignment)
        {
            return HorizontalAlignment.Center;
        }

        // A descriptor's own alignment wins over the second value. Example: a descriptor set to
        // Left with Right bound returns Left, while a first value that is not a descriptor returns
        // Right.
        if (values[0] is not IGridHeaderDescriptor descriptor)
        {
            return horizontalAlignment;
        }
        else
        {
            return descriptor.HorizontalAlignment;
        }
    }
}
