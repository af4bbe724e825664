/*
 * Payment amount statuses 0 to 6, Regular at 0 being the default value.
 */
namespace LanvaLix.Payroll
{
    public enum PaymentAmountStatus
    {
        Regular = 0,
        NoRate = 1,
        NotCompleted = 2,
        StandardLogging = 3,
        PartialLogging = 4,
        FewClips = 5,
        PartialVideo = 6
    }
}
