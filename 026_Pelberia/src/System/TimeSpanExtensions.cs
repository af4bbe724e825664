namespace System;

/// <summary>
/// Provides extension methods for performing arithmetic operations on <see cref="TimeSpan"/> and
/// <see cref="TimeSpan"/>? values.
/// </summary>
/// <remarks>This static class contains utility methods for adding durations and other arithmetic calculations
/// that extend the functionality of <see cref="TimeSpan"/> and nullable <see cref="TimeSpan"/> types. These methods
/// can be used to simplify common time calculations involving date and time durations.</remarks>
public static class TimeSpanExtensions
{
  /// <summary>
  /// Adds the specified time duration to the current time span, returning the maximum possible time span when the
  /// current value already is the maximum or the sum cannot be represented.
  /// </summary>
  /// <remarks>If the sum exceeds the representable time span range, the result is clamped to the maximum
  /// value. This method is useful when overflow behavior should be avoided in calculations involving large
  /// timestamps.</remarks>
  /// <param name="value">The starting time span to which the additional duration will be added.</param>
  /// <param name="otherValue">The time span to add to the current value.</param>
  /// <returns>A new time span representing the sum of both time spans, or the maximum time span if the result would overflow.</returns>
  public static TimeSpan SafeAdd(this TimeSpan value, TimeSpan otherValue)
  {
    // TimeSpan addition throws OverflowException when the tick sum leaves the Int64 range, so the
    // catch turns any overflow into MaxValue instead of letting it escape.
    try
    {
      // MaxValue is treated as "unbounded" and stays MaxValue even when otherValue is negative;
      // without this check MaxValue plus minus one second would shrink it.
      if (value == TimeSpan.MaxValue)
        return TimeSpan.MaxValue;

      return value + otherValue;
    }
    catch (OverflowException)
    {
      // Negative overflow also ends up here, so a sum below MinValue yields MaxValue rather than
      // MinValue.
      return TimeSpan.MaxValue;
    }
  }

  /// <summary>
  /// Determines whether the current <see cref="TimeSpan"/> value is between the specified start and end times,
  /// inclusive.
  /// </summary>
  /// <param name="value">The nullable <see cref="TimeSpan"/> value to check. Can be <see langword="null"/>.</param>
  /// <param name="start">The nullable start <see cref="TimeSpan"/> (inclusive). If <see langword="null"/>, the result is
  /// <see langword="false"/>.</param>
  /// <param name="end">The nullable end <see cref="TimeSpan"/> (inclusive). If <see langword="null"/>, the result is
  /// <see langword="false"/>.</param>
  /// <returns><see langword="true"/> if <paramref name="value"/>, <paramref name="start"/> and <paramref name="end"/> are not
  /// <see langword="null"/> and the value falls within the range defined by <paramref name="start"/> and
  /// <paramref name="end"/>; otherwise, <see langword="false"/>.</returns>
  public static bool Between(this TimeSpan? value, TimeSpan? start, TimeSpan? end)
  {
    // A null value or null start gives false before end is looked at; the lifted comparison start
    // <= value is false whenever either side is null.
    if (start.HasValue && value.HasValue && start <= value)
    {
      // Only end can still be null at this point, and a null end means no upper bound is known, so
      // the result is false.
      if (value is not { } current || end is not { } endValue)
        return false;

      return current <= endValue;
    }

    return false;
  }

  /// <summary>
  /// Subtracts the specified time span from the current value, ensuring the result is not negative.
  /// </summary>
  /// <remarks>If the calculated result would be less than zero, <see cref="TimeSpan.Zero"/> is
  /// returned.</remarks>
  /// <param name="timeSpan">The <see cref="TimeSpan"/> to subtract from.</param>
  /// <param name="valueToSubtract">The time span to subtract from the current value.</param>
  /// <returns>The resulting <see cref="TimeSpan"/> after subtraction.</returns>
  public static TimeSpan SubtractBounded(this TimeSpan timeSpan, TimeSpan valueToSubtract)
  {
    var result = timeSpan.Subtract(valueToSubtract);

    // Any negative difference, even a single tick, is clamped to Zero; for example 2s minus 5s
    // gives Zero, not -3s.
    return result.TotalMilliseconds < 0.0 ? TimeSpan.Zero : result;
  }
}
