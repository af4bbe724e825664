/*
 * One history entry for a game: a logger name, a time and a Phase typed as
 * LoggerTrackingActionType.
 */
using System;

namespace LanvaLix.Payroll
{
    public class LoggerTrackingGameHistory
    {
        public string GameId { get; set; }

        public string LoggerName { get; set; }

        public LoggerTrackingActionType Phase { get; set; }

        public DateTime Time { get; set; }
    }
}
