/*
 * Holds one client report of a CV basketball issue: logger, game and job ids as strings, an action
 * modifier and the issue type.
 */
namespace LanvaLix.Payroll
{
    public class CVBasketballLoggerClientTracking
    {
        public string LoggerId { get; set; }
        
        public string GameId { get; set; }
        
        public string JobId { get; set; }
        
        public LoggerTrackingActionModifier ActionModifier { get; set; }
        
        public CVBasketballIssueType IssueType { get; set; }
    }
}
