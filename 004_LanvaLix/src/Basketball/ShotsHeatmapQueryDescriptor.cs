/*
 * Extends the inherited expression list with a free-form EventType string.
 */
namespace LanvaLix.Basketball
{
    public class ShotsHeatmapQueryDescriptor : FeedEventReportExpressionsDescriptor
    {
        public string EventType { get; set; }
    }
}
