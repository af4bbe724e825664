/*
 * Search filters for baseball payroll: arrays of period, logger and game ids, plus an optional
 * phase that is null when none is given.
 */
namespace LanvaLix.Payroll
{
    public class BaseballPayrollSearchParams
    {
        public string[] PeriodIds { get; set; }
        
        public string[] LoggerIds { get; set; }
        
        public string[] GameIds { get; set; }
        
        public int? Phase { get; set; }
    }
}
