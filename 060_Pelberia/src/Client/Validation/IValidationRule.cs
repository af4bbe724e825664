namespace Pelberia.Client.Validation;

/// <summary>
/// Class to provide a <see cref="Validate(object, object)"/> that returns a <see cref="ValidationResult"/> depending
/// on the provided value and data context.
/// </summary>
public interface IValidationRule
{
    /// <summary>
    /// Validate a value based on data context.
    /// </summary>
    /// <param name="value"><see cref="object"/> value to be verified.</param>
    /// <param name="dataContext"><see cref="object"/> data context containing required data to verify.</param>
    /// <returns><see cref="ValidationResult"/> depending on value and data context.</returns>
    ValidationResult Validate(object value, object dataContext);
}
