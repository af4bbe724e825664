/*
 * Holds a logger's most recent tracked activity as an action category, an action type and a
 * timestamp.
 */
using System;
using LanvaLix.Security;

namespace LanvaLix.Payroll
{
    public class LoggerTrackingLatestActivity : ApiEntity
    {
        public UserRef Logger { get; set; }
        public LoggerTrackingActionCategory ActionCategory { get; set; }
        public LoggerTrackingActionType ActionType { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
