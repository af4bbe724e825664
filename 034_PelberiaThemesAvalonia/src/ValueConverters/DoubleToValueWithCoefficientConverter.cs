/*
 * One-way converter that scales a bound double by a coefficient taken from the binding's string
 * parameter, falling back to the Coefficient property.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class DoubleToValueWithCoefficientConverter : IValueConverter
{
    /// <summary>
    /// Fallback factor, used only when the parameter is missing or fails to parse.
    /// </summary>
    public double? Coefficient { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        double? coefficient = null;
        // A non-string parameter becomes null here, so TryParse fails and the property is used.
        // The invariant culture means "0.5" parses the same under any UI locale.
        if (parameter != null &&
            double.TryParse(parameter as string, NumberStyles.Any, CultureInfo.InvariantCulture, out double parameterValue))
        {
            coefficient = parameterValue;
        }
        coefficient ??= Coefficient;

        // A non-double value, NaN, or having no coefficient at all leaves the target unset rather
        // than producing a number.
        if (value is not double doubleValue || double.IsNaN(doubleValue) || coefficient is null)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Example: a value of 200 with parameter "0.5" gives 100.
        return doubleValue * coefficient;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
