/*
 * Accepts text that parses as an int within the inclusive MinValue to MaxValue range, which
 * defaults to the whole int range.
 */
using Pelberia.Client.Validation;


namespace Pelberia.Themes.Avalonia.Behaviors.Validation;

public class IntWithinRangeValidationRule : IValidationRule
{
    public int MinValue { get; set; } = int.MinValue;
    public int MaxValue { get; set; } = int.MaxValue;

    public bool IsNoValueValid { get; set; } = false;

    public ValidationResult Validate(object? value, object? dataContext)
    {
        var strValue = value as string;

        // A null, empty or non-string value counts as missing: it is valid only when
        // IsNoValueValid is set, and otherwise fails with "Required".
        if (string.IsNullOrEmpty(strValue))
        {
            if (IsNoValueValid)
                return ValidationResult.Valid;

            return ValidationResult.Invalid("Required");
        }

        // With a range of 1 to 10, both "0" and "x" fail with the message "1 - 10"; int.TryParse
        // uses the current culture.
        return int.TryParse(strValue, out int i) && MinValue <= i && i <= MaxValue
            ? ValidationResult.Valid
            : ValidationResult.Invalid($"{MinValue} - {MaxValue}"); 
    }
}
