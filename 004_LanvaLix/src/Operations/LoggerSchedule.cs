/*
 * Types for logger scheduling and shift reports. Time keeps only the hour and minute of a
 * DateTime. LoggingGameRef names a game with its start time and one logger reference per logging
 * phase. LoggerSchedule lists a logger's time slots, each flagged for availability and for a shift
 * on another sport, and each can carry the shift booked in it. TimeSlotNumber and SlotNumber
 * attach numbers to hour-minute ranges, and NoRequestsWeeklyReport nests days, then loggers, then
 * their shifts as hour-minute ranges with a shift id.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class Time
    {
        /// <summary>
        /// Leaves Hour and Minute at 0, so an unset Time reads as 00:00.
        /// </summary>
        public Time() { }

        /// <summary>
        /// Drops the date, the seconds and the DateTime kind: 14:37:52 on any day gives Hour 14 and
        /// Minute 37.
        /// </summary>
        public Time(DateTime time)
        {
            Hour = time.Hour;
            Minute = time.Minute;
        }

        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public class LoggingGameRef : MonikerRef
    {
        public DateTime GameStart { get; set; }

        public MonikerRef P1LoggerRef { get; set; }
        public MonikerRef P1_5LoggerRef { get; set; }
        public MonikerRef P2LoggerRef { get; set; }
        public MonikerRef P3LoggerRef { get; set; }
        public MonikerRef P4LoggerRef { get; set; }
        public MonikerRef P5LoggerRef { get; set; }
        public MonikerRef CVQALoggerRef { get; set; }
    }

    public class LoggerShiftRef
    {
        public string Id { get; set; }

        public MonikerRef League { get; set; }

        public DocumentRef Sport { get; set; }

        public LoggingGameRef Game { get; set; }

        public LoggingPhase Phase { get; set; }
    }

    public class ScheduleTimeSlot
    {
        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public bool IsFirstSlot { get; set; }

        public bool Available { get; set; }

        public bool ShiftOnOtherSport { get; set; }

        public LoggerShiftRef Shift { get; set; }
    }

    public class LoggerSchedule
    {
        public MonikerRef LoggerRef { get; set; }
        public uint MaxGames { get; set; }
        public List<ScheduleTimeSlot> Slots { get; set; }
    }

    public class TimeSlotNumber
    {
        public Time From { get; set; }
        public Time To { get; set; }
        public int Number { get; set; }
    }

    public class SlotNumber
    {
        public SlotNumberKind NumberKind { get; set; }
        public List<TimeSlotNumber> Slots { get; set; }
    }

    public class NoRequestsShift
    {
        public Time From { get; set; }
        public Time To { get; set; }
        public string ShiftId { get; set; }
    }

    public class LoggerDailyShifts : MonikerRef
    {
        public List<NoRequestsShift> Shifts { get; set; }
    }

    public class NoRequestsDailylyReport
    {
        public DateTime Day { get; set; }
        public List<LoggerDailyShifts> Loggers { get; set; }
    }

    public class NoRequestsWeeklyReport
    {
        public List<NoRequestsDailylyReport> Days { get; set; }
    }
}
