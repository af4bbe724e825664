/*
 * Execution statistics for one report: a count, first and last dates, and average, minimum and
 * maximum times. Each time appears both as a TimeSpan and as a separate long Ms field, and nothing
 * here keeps each pair in step.
 */
using System;

namespace LanvaLix.Reporting
{
    public class ReportAuditStats
    {
        public string ReportId { get; set; }

        public int TotalExecutions { get; set; }

        public TimeSpan AverageExecutionTime { get; set; }

        public long AverageExecutionTimeMs { get; set; }

        public TimeSpan MinimumExecutionTime { get; set; }

        public long MinimumExecutionTimeMs { get; set; }

        public TimeSpan MaximumExecutionTime { get; set; }

        public long MaximumExecutionTimeMs { get; set; }

        public DateTime? FirstExecutionDate { get; set; }

        public DateTime? LastExecutionDate { get; set; }
    }
}
