/*
 * Action modifiers numbered 1 to 5; zero matches no named member.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerTrackingActionModifier
    { 
        Process = 1,
        Add = 2,
        Edit = 3,
        Delete = 4,
        Review = 5
    }
}
