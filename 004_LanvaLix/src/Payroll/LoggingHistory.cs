/*
 * Summarizes logging on one game by one named logger for one Phase, which is a
 * LoggerTrackingActionType value, with start and end times and a count.
 */
using System;

namespace LanvaLix.Payroll
{
    public class LoggingHistory
    {
        public uint GameIid { get; set; }

        public LoggerTrackingActionType Phase { get; set; }

        public string LoggerName { get; set; }

        public DateTime Start { get; set; }
        
        public DateTime End { get; set; }
        
        public int Count { get; set; }
    }
}
