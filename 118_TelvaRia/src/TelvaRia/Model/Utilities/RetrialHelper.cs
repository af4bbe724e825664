/*
 * Runs an async operation up to maxAttempts times, pausing intervalInMs between failures and
 * collecting every error into one AttemptsExhaustedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Core.Utilities;

namespace TelvaRia.Model.Utilities;

public static class RetrialHelper
{
    public static async Task<T> Retry<T>(Func<Task<T>> func, int maxAttempts = 3, int intervalInMs = 100)
    {
        var exceptions = new List<Exception>(maxAttempts);

        for (int i = 0; i < maxAttempts; i++)
        {
            try
            {
                return await func();
            }
            catch (TaskCanceledException)
            {
                // Cancellation is rethrown at once, ending retries.
                throw;
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);

                // No delay after the final attempt: with defaults, three calls and two 100 ms
                // waits.
                if (i < maxAttempts - 1)
                    await Task.Delay(intervalInMs);
            }
        }

        throw new AttemptsExhaustedException(maxAttempts, exceptions.ToArray());
    }
}
