/*
 * A logger tracking entry that adds a CV basketball issue type.
 */
namespace LanvaLix.Payroll
{
    public class CVBasketballLoggerTracking : LoggerTracking
    {
        public CVBasketballIssueType IssueType { get; set; }
    }
}
