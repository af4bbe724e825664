/*
 * Tracking sources numbered 1 to 3; the default 0 names none.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerTrackingSource
    { 
        TeamLogger = 1,
        LoggerDashboard = 2,
        OpsLogger = 3
    }
}
