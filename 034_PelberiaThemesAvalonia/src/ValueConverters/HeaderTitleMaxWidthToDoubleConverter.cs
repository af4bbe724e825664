/*
 * Multi-binding converter that turns a TitleWidthDefinition and the available width into a title
 * width by delegating to the definition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.ValueConverters;
public class HeaderTitleMaxWidthToDoubleConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // The binding must supply exactly two values: the definition first and the width second.
        if (values.Count != 2)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Wrong types in either slot, such as a width that is not a double, leave the target
        // unset.
        if (values[0] is not TitleWidthDefinition definition ||
            values[1] is not double actualWidth)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // A NaN width, as from an element not yet measured, is rejected before reaching GetWidth.
        if (double.IsNaN(actualWidth))
        {
            return AvaloniaProperty.UnsetValue;
        }

        // The width rule itself lives entirely in the definition's GetWidth.
        return definition.GetWidth(actualWidth);
    }
}
