/*
 * Carries a validation outcome built only through Valid or Invalid; after creation, only
 * SuggestedFixedValue can still change.
 */
namespace Pelberia.Client.Validation;

public sealed class ValidationResult
{
    /// <summary>
    /// Each read builds a new instance, so setting SuggestedFixedValue on one result never affects
    /// another.
    /// </summary>
    public static ValidationResult Valid { get { return new ValidationResult(true); } }
    
    public bool IsValid { get; }
    
    public string Message { get; }
    
    public string? SuggestedFixedValue { get; set; }

    private ValidationResult(bool valid, string message = "")
    {
        IsValid = valid;
        Message = message;
    }

    public static ValidationResult Invalid(string message)
    {
        return new ValidationResult(false, message);
    }
}
