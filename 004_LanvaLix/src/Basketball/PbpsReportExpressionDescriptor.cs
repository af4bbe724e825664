/*
 * Pairs one expression string with a UseEventsLookup flag that defaults to false.
 */
namespace LanvaLix.Basketball
{
    public class PbpsReportExpressionDescriptor
    {
        public string ExpressionString { get; set; }
        public bool UseEventsLookup { get; set; }
    }
}
