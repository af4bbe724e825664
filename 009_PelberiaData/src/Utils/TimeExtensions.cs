/*
 * Scales a TimeSpan by an integer factor by multiplying its ticks: 2 seconds times 3 gives 6
 * seconds.
 */
using System;

namespace Pelberia.Data.Utils
{
    public static class TimeExtensions
    {
        public static TimeSpan Multiply(this TimeSpan timeSpan, int factor)
            => new TimeSpan(timeSpan.Ticks * factor);
    }
}
