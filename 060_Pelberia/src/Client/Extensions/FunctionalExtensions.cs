/*
 * Pipe maps a value through a function, DoAction runs a side effect and returns the same value,
 * and Choose unwraps only the DynamicData Optionals that hold a value.
 */
using DynamicData.Kernel;

namespace Pelberia.Client.Extensions;

public static class FunctionalExtensions
{
    public static TResult Pipe<TSource, TResult>(this TSource source, Func<TSource, TResult> mapping) => mapping(source);

    public static T DoAction<T>(this T source, Action<T> action)
    {
        action(source);
        return source;
    }

    public static IEnumerable<T> Choose<T>(this IEnumerable<Optional<T>> source) => source.Where(x => x.HasValue).Select(x => x.Value);
}
