/*
 * Payment adjustment kinds, with None at 0 as the default value.
 */
namespace LanvaLix.Payroll
{
    public enum PaymentAdjustmentType
    {
        None = 0,
        IncompleteGame = 1,
        TechIssues = 2,
        LiveGamePay = 3,
        Innings = 4,
        LoggingBonus = 5
    }


}
