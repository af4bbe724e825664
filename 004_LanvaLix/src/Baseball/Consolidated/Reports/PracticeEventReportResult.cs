/*
 * Pairs a ReportId with one practice event entity as a report row.
 */
using LanvaLix.Baseball.Practice;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PracticeEventReportResult
    {    
        public ReportId Id { get; set; }
        public PracticeEventEntity Item { get; set; }
    }
}
