/*
 * Result of a reporting call: returned content text plus a trace identifier.
 */
namespace LanvaLix.Basketball.Brain
{
    public class ReportingResult
    {
        public string Content { get; set; }

        public string TraceId { get; set; }
    }
}
