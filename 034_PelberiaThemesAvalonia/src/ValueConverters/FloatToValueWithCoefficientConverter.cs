/*
 * One-way converter that scales a bound float by a coefficient taken from the binding's string
 * parameter, falling back to the Coefficient property.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class FloatToValueWithCoefficientConverter : IValueConverter
{
    /// <summary>
    /// Fallback factor, used only when the parameter is not a parsable string.
    /// </summary>
    public float? Coefficient { get; set; }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        float? coefficient = null;
        // The parameter is parsed with the invariant culture, so a decimal point always works
        // regardless of the UI locale.
        if (parameter is string parameterString &&
            float.TryParse(parameterString, NumberStyles.Any, CultureInfo.InvariantCulture, out float parameterValue))
        {
            coefficient = parameterValue;
        }
        coefficient ??= Coefficient;

        // Only a boxed float qualifies; a double or int value, NaN, or no coefficient gives an
        // unset value.
        if (value is not float floatValue || float.IsNaN(floatValue) || coefficient is null)
        {
            return AvaloniaProperty.UnsetValue;
        }

        // Example: 10f with parameter "1.5" gives 15.
        return floatValue * coefficient;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
