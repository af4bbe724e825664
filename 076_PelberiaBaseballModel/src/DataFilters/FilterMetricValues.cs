/*
 * Tolerance-based tests for filter metric values, treating doubles within 0.001 of zero and
 * non-positive time spans as not set.
 */
namespace Pelberia.Baseball.Model.DataFilters;

internal static class FilterMetricDoubles
{
    private const double ZeroTolerance = 0.001;

    /// <summary>
    /// For example, 0.0005 and -0.0009 both count as zero.
    /// </summary>
    internal static bool IsSet(this double value) => Math.Abs(value) > ZeroTolerance;

    internal static bool IsEffectivelyZero(this double value) => !IsSet(value);

    internal static bool IsPositive(this double value) => value > ZeroTolerance;
}

internal static class FilterMetricTimeSpans
{
    internal static bool IsSet(TimeSpan value) => value > TimeSpan.Zero;

    internal static bool IsExcluded(TimeSpan value) => !IsSet(value);
}
