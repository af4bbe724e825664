/*
 * Tracking action codes run 1 to 14 in sequence, with CVQA set apart.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerTrackingAction
    { 
        RequestGame = 1,
        Phase1 = 2,
        Phase2 = 3,
        Phase1Event = 4,
        Phase2Event = 5,
        RequestHelp = 6,
        TicketReply = 7,
        CloseTicket = 8,
        ActivityDetected = 9,
        ActivityStopped = 10,
        InactivityDetected = 11,
        InactivityDetectedNoResponse = 12,
        InactivityDetectedExtendedTime = 13,
        InactivityDetectedStandardResponse = 14,
        /// <summary>
        /// CVQA sits at 100, leaving 15 to 99 unassigned between it and the rest.
        /// </summary>
        CVQA = 100
    }
}
