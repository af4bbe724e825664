/*
 * Compares floating values within a tolerance and clamps any comparable value to a range; with the
 * default Epsilon tolerance only a difference of exactly zero counts as near-equal.
 */
namespace Pelberia;

public static class FrameworkExtensions
{
    public static bool NearEqualTo(this double first, double second, double tolerance = double.Epsilon) => Math.Abs(first - second) < tolerance;

    public static bool NearEqualTo(this float first, float second, float tolerance = float.Epsilon) => Math.Abs(first - second) < tolerance;

    public static T Clamp<T>(this T val, T min, T max)
        where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0)
        {
            return min;
        }

        return val.CompareTo(max) > 0 ? max : val;
    }
}
