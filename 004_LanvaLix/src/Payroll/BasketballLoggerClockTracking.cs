/*
 * Pairs one logger with the list of LoggerClock entries recorded for that logger.
 */
using System.Collections.Generic;
using LanvaLix.Security;

namespace LanvaLix.Payroll
{
    public class BasketballLoggerClockTracking
    {
        public UserRef Logger { get; set; }

        public List<LoggerClock> LoggerClocks { get; set; }
    }
}
