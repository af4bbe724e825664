/*
 * Payroll record kinds 0 to 4; RegularPay at 0 is the default.
 */
namespace LanvaLix.Payroll
{
    public enum PayrollRecordType
    {
        RegularPay = 0,
        TrainingPay = 1,
        LoggingBonus = 2,
        NoGameOnShift = 3,
        GlobalIssue = 4
    }
}
