/*
 * Pairs a numeric action id with a string action reference id.
 */
namespace LanvaLix.Payroll
{
    public class LoggerTrackingActionPayload
    {
        public int ActionId { get; set; }
        public string ActionReferenceId { get; set; }
    }
}
