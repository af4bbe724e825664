/*
 * Holds one rate limit's state: a message cap per time span, the last refill time, and a
 * fractional count of messages still allowed.
 */
using System;

namespace Pelberia.VideoPlayer.Logging
{
    public class LogLimitInterval
    {
        public int AllowedInIntervalMax { get; set; }
        public TimeSpan Interval { get; set; }
        public DateTime LastIncrease { get; set; }
        public double MessagesAvailable { get; set; }

        public LogLimitInterval(int max, TimeSpan interval)
        {
            AllowedInIntervalMax = max;
            Interval = interval;
            // MinValue makes the first refill see a huge elapsed time, so the count jumps straight
            // to the cap.
            LastIncrease = DateTime.MinValue;
        }
    }
}
