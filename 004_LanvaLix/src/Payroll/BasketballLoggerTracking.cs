/*
 * Adds basketball detail to a logger tracking entry: an actions string, an action type and a
 * possession event id.
 */
namespace LanvaLix.Payroll
{
    public class BasketballLoggerTracking : LoggerTracking
    {
        public string Actions { get; set; }

        public LoggerActionType LoggerActionType { get; set; }

        public uint PossessionEventId { get; set; }
    }
}
