/*
 * Helpers for Polly retry policies: a capped doubling wait time and an IO exception check.
 */
using Polly;
using System;
using System.IO;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    public static class PolicyUtils
    {
        public static Func<int, Exception, Context, TimeSpan> Pow2SleepDurationProvider(TimeSpan baseSleep, TimeSpan maxSleep)
        {
            return (i, ex, ctx) =>
            {
                double getNextTime(int count)
                {
                    return Math.Pow(2, count);
                }

                // The wait is base × 2^i, capped at max: base 100 ms, max 2 s, i = 3 gives 800 ms,
                // and i = 5 gives 3200 ms, capped to 2000 ms.
                return TimeSpan.FromMilliseconds(Math.Min(baseSleep.TotalMilliseconds * getNextTime(i), maxSleep.TotalMilliseconds));
            };
        }

        public static bool IsIoException(this Exception ex)
        {
            // Walks the whole InnerException chain, so an IOException wrapped at any depth counts.
            return ex is IOException || (ex.InnerException != null && IsIoException(ex.InnerException));
        }
    }
}
