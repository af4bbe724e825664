/*
 * Validation rule that hands its base ValidationRules.NotEmptyString wrapped by
 * ValidationWithCulture, using the culture current when the rule is constructed.
 */
using System.Globalization;
using Pelberia.Client.Validation;

namespace Pelberia.Themes.Avalonia.Behaviors.Validation;

public sealed class NotEmptyStringValidationRule : DelegateValidationRule
{
    public NotEmptyStringValidationRule()
        : base(ValidationRules.ValidationWithCulture(CultureInfo.CurrentCulture, ValidationRules.NotEmptyString))
    {
    }
}
