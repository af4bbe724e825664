/*
 * Supplies validation functions that take a value, a data context and a culture.
 * ValidationWithCulture fixes the culture to produce the two-argument form.
 */
#nullable enable
using System.Globalization;

namespace Pelberia.Client.Validation;

public static class ValidationRules
{
    /// <summary>
    /// Any value that is not a string counts as empty, so it fails with "Required".
    /// </summary>
    public static Func<object?, object?, CultureInfo, ValidationResult> NotEmptyString => (value, dataContext, culture) =>
        !string.IsNullOrWhiteSpace(value as string)
            ? ValidationResult.Valid
            : ValidationResult.Invalid("Required");

    public static Func<object?, object?, ValidationResult> ValidationWithCulture(CultureInfo culture, Func<object?, object?, CultureInfo, ValidationResult> validation) => 
        (durationValue, dataContext) => validation(durationValue, dataContext, culture);

    public static Func<object?, object?, CultureInfo, ValidationResult> Duration => (durationValue, dataContext, culture) =>
    {
        var minValue = TimeSpan.FromSeconds(1);
        var maxValue = TimeSpan.MaxValue;
        // The bounds default to one second up to TimeSpan.MaxValue, and a data context
        // implementing IDurationValidationInterval replaces both.
        if (dataContext is IDurationValidationInterval config)
        {
            minValue = config.DurationMinValue;
            maxValue = config.DurationMaxValue;
        }

        if (!(durationValue as string).TryParseTimeSpan(culture, out var value))
            return ValidationResult.Invalid("Invalid value.");

        if (value.Between(minValue, maxValue))
            return ValidationResult.Valid;

        // With the default bounds the message reads "Value must be between 00:00:01 and
        // 10675199.02:48:05.4775807".
        return ValidationResult.Invalid($"Value must be between {minValue} and {maxValue}");

    };
}
