using System;

namespace Pelberia.Client.Validation;

/// <summary>
/// Validation rule that delegates to an inline function.
/// </summary>
public class DelegateValidationRule : IValidationRule
{
    /// <summary>
    /// The function that performs validation.
    /// </summary>
    public Func<object, object?, ValidationResult> ValidationDelegate { get; }

    /// <summary>Constructs a delegate-based rule.</summary>
    public DelegateValidationRule(Func<object, object?, ValidationResult> validationDelegate)
    {
        ValidationDelegate = validationDelegate;
    }

    /// <inheritdoc />
    public ValidationResult Validate(object? value, object? dataContext)
    {
        // A null delegate passed to the constructor is not rejected and only fails here. A null
        // value reaches the delegate's non-nullable first parameter unchanged.
        return ValidationDelegate.Invoke(value, dataContext);
    }
}
