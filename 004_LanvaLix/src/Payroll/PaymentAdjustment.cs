/*
 * Pairs an adjustment type with its decimal value.
 */
namespace LanvaLix.Payroll
{
    public class PaymentAdjustment
    {
        public PaymentAdjustmentType Type { get; set; }

        public decimal Value { get; set; }
    }
}
