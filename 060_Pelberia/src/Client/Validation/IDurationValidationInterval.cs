namespace Pelberia.Client.Validation;

/// <summary>
/// Class to provide constant <see cref="TimeSpan"/> values <see cref="DurationMinValue"/> and <see cref="DurationMaxValue"/>
/// that represent the min and max values that validation is structured for.
/// </summary>
public interface IDurationValidationInterval
{
    /// <summary>
    /// Min value for duration validation.
    /// </summary>
    TimeSpan DurationMinValue { get; }

    /// <summary>
    /// Max value for duration validation.
    /// </summary>
    TimeSpan DurationMaxValue { get; }
}
