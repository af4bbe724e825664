using LanvaLix.Baseball.Practice;
using LanvaLix.Utility;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pairs a report id with one practice event.
    /// </summary>
    public class PracticeEventReportResult
    {    
        public ReportId Id { get; set; }
        public PracticeEventEntity Item { get; set; }
    }
}
