/*
 * Data shape for a rate entry that ties a payment group, references to a sport, league and
 * competition, a phase and an IsDvd flag to an amount and a rate type.
 */
using LanvaLix.Payroll;

namespace LanvaLix.Operations
{
    public class LoggerRate : ApiEntity
    {
        public PaymentGroup PaymentGroup { get; set; }
        public DocumentRef Sport { get; set; }
        public DocumentRef League { get; set; }
        public DocumentRef Competition { get; set; }
        public int Phase { get; set; }
        public bool IsDvd { get; set; }
        public decimal Amount { get; set; }
        public RateType RateType { get; set; }
    }
}
