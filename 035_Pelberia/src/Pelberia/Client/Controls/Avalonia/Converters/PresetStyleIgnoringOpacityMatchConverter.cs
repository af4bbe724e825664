using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Controls.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Avalonia.Converters
{
    /// <summary>
    /// Returns true when the border colour and thickness equal the preset's, whatever the opacity,
    /// so a preset stays marked as selected while the user changes its opacity.
    /// </summary>
    public class PresetStyleIgnoringOpacityMatchConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Extract runtime style values from the data-bound properties.
            // The use of the 'is' operator here both unboxes the value and checks the type immediately.
            // If the value is null or doesn't match the expected runtime type, we return false.

            if (values[0] is SKColor borderColor &&
                values[1] is float borderOpacity &&
                values[2] is ushort borderThickness &&
                values[3] is PresetStyleViewModel preset)
            {
                // Compare everything except border opacity
                return borderColor == SKColor.Parse(preset.BorderColor)
                    && borderThickness == preset.BorderThickness;
            }

            // Any missing or mistyped value, including one still unset during binding, counts as
            // "no match".
            return false;
        }
    }
}
