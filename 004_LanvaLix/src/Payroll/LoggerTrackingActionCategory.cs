/*
 * Action categories by sport; value 4 is unassigned, so Softball is 5.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerTrackingActionCategory
    { 
        Core = 1,
        Baseball = 2,
        Basketball = 3,
        Softball = 5
    }
}
