/*
 * Compares two bound SKColor values by their RGB channels alone, so a partly transparent first
 * color can still match. Inputs that are not both SKColor fall back to plain equality, and at
 * least two values are expected.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pelberia.Client.Controls.Avalonia.Converters;

public class ColorIgnoringOpacityMatchConverter : IMultiValueConverter
{
    public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values[0] is SKColor first && values[1] is SKColor second)
        {
            // When the second value equals SKColors.Transparent exactly, only the first color's
            // alpha decides the match.
            if (second == SKColors.Transparent)
            {
                return first.Alpha == 0;
            }

            // Both colors are forced to alpha 255 so only RGB is compared. A fully transparent
            // first color never matches here.
            return first.WithAlpha(255) == second.WithAlpha(255) && first.Alpha > 0;
        }

        return Equals(values[0], values[1]);
    }
}
