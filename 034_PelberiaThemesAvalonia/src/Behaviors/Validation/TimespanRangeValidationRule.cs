/*
 * These validation rules check TimeSpan text by parsing it exactly against a custom format with
 * the invariant culture. TimespanInputValidationRule checks only that the text parses, while
 * TimespanRangeValidationRule also rejects blank input and values outside a range. Format hints in
 * messages come from formatting a zero TimeSpan, so HourMinuteFormat yields "00:00".
 */
using System;
using System.Globalization;
using Pelberia.Client.Validation;

namespace Pelberia.Themes.Avalonia.Behaviors.Validation;

public static class TimespanInputFormats
{
    /// <summary>
    /// The backslashes escape the literal separators, which custom TimeSpan formats require; a
    /// matching input is "01:02:03.004".
    /// </summary>
    public static readonly string HourMinuteSecondMillisecondFormat = @"hh\:mm\:ss\.fff";
    public static readonly string HourMinuteFormat = @"hh\:mm";
}

public class TimespanInputValidationRule : DelegateValidationRule
{
    #region Public Methods

    public static bool IsParsedSuccessfully(string stringValue, string format, out TimeSpan result)
    {
        return TimeSpan.TryParseExact(stringValue, format, CultureInfo.InvariantCulture, out result);
    }

    #endregion

    #region Constructor

    /// <summary>
    /// The format is captured in the delegate, so each instance checks one fixed format.
    /// </summary>
    public TimespanInputValidationRule(string format) : base((value, dataContext) => IsParsedSuccessfully(value as string, format, out _) ? ValidationResult.Valid : ValidationResult.Invalid($"Input must be in format {(new TimeSpan(0)).ToString(format, CultureInfo.InvariantCulture)}"))
    {
    }

    #endregion
}

public class TimespanRangeValidationRule : IValidationRule
{
    #region Public Properties

    /// <summary>
    /// These defaults leave the range unbounded until set.
    /// </summary>
    public TimeSpan MinValue { get; set; } = TimeSpan.MinValue;
    public TimeSpan MaxValue { get; set; } = TimeSpan.MaxValue;
    public string Format { get; set; } = TimespanInputFormats.HourMinuteSecondMillisecondFormat;

    #endregion

    #region Public Methods

    public ValidationResult Validate(object value, object dataContext)
    {
        // Non-strings become null through the cast and are reported as "Required".
        if (string.IsNullOrWhiteSpace(value as string))
        {
            return ValidationResult.Invalid("Required");
        }

        if (!TimespanInputValidationRule.IsParsedSuccessfully(value as string, Format, out var parsedValue))
        {
            return ValidationResult.Invalid($"Input must be in format {(new TimeSpan(0)).ToString(Format, CultureInfo.InvariantCulture)}");
        }

        // The bounds are inclusive. With MinValue 00:05 and HourMinuteFormat, "00:04" fails with
        // "Input must not be less than 00:05", while "00:05" passes.
        if (parsedValue < MinValue)
        {
            return ValidationResult.Invalid($"Input must not be less than {MinValue.ToString(Format, CultureInfo.InvariantCulture)}");
        }

        if (parsedValue > MaxValue)
        {
            return ValidationResult.Invalid($"Input must not be greater than {MaxValue.ToString(Format, CultureInfo.InvariantCulture)}");
        }

        return ValidationResult.Valid;
    }

    #endregion
}
