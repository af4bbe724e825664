/*
 * Identifies an inning by its number and by whether it is the top half.
 */
namespace LanvaLix.Payroll
{
    public class LoggerTrackingInningInfo
    {
        public bool InningTop { get; set; }
        public int InningNumber { get; set; }
    }
}
