/*
 * Returns true only when an attempt succeeded and its dictionary result is non-null with at least
 * one entry.
 */
using Pelberia.Data.Utils;

namespace Pelberia.Client.Data.Composition.OfflineSupport.Helpers
{
    internal static class AttemptResultExtensions
    {
        internal static bool SuccessAndAnyChanges<T>(this AttemptResult<IDictionary<string, T>?> attemptResult)
        {
            return attemptResult.Success && attemptResult.Result is not null && attemptResult.Result.Any();
        }
    }
}
