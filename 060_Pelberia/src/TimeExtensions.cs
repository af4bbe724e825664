/*
 * Converts raw millisecond counts to TimeSpan values, treating zero or a chosen sentinel as no
 * value, and adds, subtracts or compares spans against bounds.
 */
namespace Pelberia;

public static class TimeExtensions
{
    /// <summary>
    /// A null input becomes 0 and so also yields null.
    /// </summary>
    public static TimeSpan? ToTimeInMilliseconds(this ulong? time) => time.GetValueOrDefault().ToTimeInMilliseconds();

    public static TimeSpan? ToTimeInMilliseconds(this ulong time) => time == 0 ? null : TimeSpan.FromMilliseconds(time);

    /// <summary>
    /// With the default Epsilon tolerance only an exact 0 gives null.
    /// </summary>
    public static TimeSpan? ToTimeInMilliseconds(this double time) => time.NearEqualTo(0) ? null : TimeSpan.FromMilliseconds(time);

    public static ulong? ToNullableTime(this ulong time, ulong nullValue = 0) => time == nullValue ? null : time;

    public static TimeSpan LimitedAdd(this TimeSpan initial, TimeSpan addition, TimeSpan limit)
    {
        var result = initial.Add(addition);
        return result > limit ? limit : result;
    }

    /// <summary>
    /// Here limit is a floor: 5 seconds minus 8 seconds against a zero limit gives zero.
    /// </summary>
    public static TimeSpan LimitedSubtract(this TimeSpan initial, TimeSpan subtraction, TimeSpan limit)
    {
        var result = initial.Subtract(subtraction);
        return result < limit ? limit : result;
    }

    public static TimeSpan Max(TimeSpan first, TimeSpan second) => first > second ? first : second;

    public static bool Between(this TimeSpan value, TimeSpan start, TimeSpan end) => start <= value && value <= end;
}
