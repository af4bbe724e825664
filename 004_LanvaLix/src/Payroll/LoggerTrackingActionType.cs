/*
 * Action phases whose numbers don't follow their names: Phase4 is 7, Phase5 8, Phase1_5 9.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerTrackingActionType
    {
        Unknown = 0,
        Phase1 = 1,
        Phase2 = 2,
        Phase3 = 3,
        PhaseCompleted = 4,
        Help = 5,
        ActivityMonitor = 6,
        Phase4 = 7,
        Phase5 = 8,
        Phase1_5 = 9
    }
}
