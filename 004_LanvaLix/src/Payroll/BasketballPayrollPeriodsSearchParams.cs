/*
 * Filters basketball payroll periods by period id and year; Year reads 0 when it is not set.
 */
namespace LanvaLix.Payroll
{
    public class BasketballPayrollPeriodsSearchParams
    {
        public string PeriodId { get; set; }

        public int Year { get; set; }
    }
}
