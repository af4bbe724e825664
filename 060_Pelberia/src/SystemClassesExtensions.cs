/*
 * Near-equality checks and a ToArray that retries after InvalidOperationException, falling back to
 * an empty array when every try fails.
 */
namespace Pelberia;

public static class SystemClassesExtensions
{
    public static bool NearEquals(this double left, double right) => Math.Abs(left - right) < double.Epsilon;

    /// <summary>
    /// In an unchecked context the wrapped difference read as long gives the signed gap: 3 - 5
    /// wraps to ulong.MaxValue - 1, which becomes -2, absolute value 2.
    /// </summary>
    public static bool NearEquals(this ulong left, ulong right, ulong epsilon = 1) => Math.Abs((long)(left - right)) < (long)epsilon;

    public static TSource[] SafeToArray<TSource>(this IEnumerable<TSource> source, int retry = 3)
    {
        var tries = retry;
        while (tries-- > 0)
        {
            try
            {
                return source.ToArray();
            }
            catch (InvalidOperationException)
            {
                // do nothing
            }
        }

        return Array.Empty<TSource>();
    }
}
