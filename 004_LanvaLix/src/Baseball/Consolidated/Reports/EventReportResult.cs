/*
 * Pairs a report Id with the BaseballEventEntity it refers to.
 */
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class EventReportResult
    {
        public ReportId Id { get; set; }
        public BaseballEventEntity Item { get; set; }
    }
}
