/*
 * A logger's availability for one weekday: a reference to the logger, the day, a cap on games for
 * that day, and a list of From–To time ranges.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class LoggerAvailability : ApiEntity
    {
        public LoggerRef Logger { get; set; }
        public DateTime WeekDay { get; set; }
        public uint MaxGamesWeekDay { get; set; }
        public List<LoggerAvailabilityTimeEntry> TimeEntries { get; set; }
    }

    public class LoggerAvailabilityTimeEntry
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }
}
