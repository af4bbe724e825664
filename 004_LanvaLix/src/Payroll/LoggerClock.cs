/*
 * One clocked span for a logger: a day, start and end times, and a game id that may be null.
 */
using System;

namespace LanvaLix.Payroll
{
    public class LoggerClock
    {
        public uint? iGameID { get; set; }

        public DateTime dtDay { get; set; }

        public DateTime dtStart { get; set; }

        public DateTime dtEnd { get; set; }
    }
}
