/*
 * Builds the short label for a timing-mode flyout from two bound values: the timing mode first and
 * a seconds count second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Client.Skia.Shapes.Enums;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class TimingModeFlyoutLabelConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // With fewer than two values, or when the first value is not a TimingMode, the label is
        // empty.
        if (values.Count < 2 || !TryGetMode(values[0], out var mode))
        {
            return string.Empty;
        }

        return mode switch
        {
            TimingMode.Pause => "Frame",
            TimingMode.DisplayForXSeconds => values[1] is int seconds
                ? $"{seconds}s"
                : "s",
            TimingMode.DisplayForFullClip => "Full",
            _ => string.Empty
        };
    }

    private static bool TryGetMode(object value, out TimingMode mode)
    {
        if (value is TimingMode timingMode)
        {
            mode = timingMode;
            return true;
        }

        // Pause is only a filler, because an out parameter must be assigned. The caller discards
        // it when this returns false.
        mode = TimingMode.Pause;
        return false;
    }
}
