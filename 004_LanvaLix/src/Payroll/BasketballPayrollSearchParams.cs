/*
 * Same filter shape as the baseball version: period, logger and game id arrays plus a nullable
 * phase.
 */
namespace LanvaLix.Payroll
{
    public class BasketballPayrollSearchParams
    {
        public string[] PeriodIds { get; set; }
        
        public string[] LoggerIds { get; set; }
        
        public string[] GameIds { get; set; }
        
        public int? Phase { get; set; }
    }
}
