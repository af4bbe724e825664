/*
 * Maps an integer percentage to an arc angle in degrees and never writes back to the source.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class ProgressToAngleConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // 3.6 degrees per percent, capped at 360. Example: 50 gives 180 and 150 gives 360.
        // Negatives are not clamped, so -10 gives -36. A non-int value gives 0.0.
        return value is int progress ? Math.Min(3.6 * progress, 360) : 0.0;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // DoNothing leaves the source untouched.
        return BindingOperations.DoNothing;
    }
}
