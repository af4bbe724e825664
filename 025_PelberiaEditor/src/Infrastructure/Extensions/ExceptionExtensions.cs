/*
 * Flattens an exception and its inner exceptions into a sequence, outermost first, stopping at the
 * first null or after 50 entries.
 */
namespace Pelberia.Editor.Infrastructure.Extensions;

public static class ExceptionExtensions
{
    public static IEnumerable<Exception> ToExceptionsChain(this Exception? ex)
    {
        for (var i = 0; i < 50; i++)
        {
            if (ex == null) yield break;

            yield return ex;

            ex = ex.InnerException;
        }
    }
}
