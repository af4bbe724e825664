/*
 * Holds a report's execution time as a TimeSpan.
 */
using System;

namespace LanvaLix.Reporting
{
    public class MaterializedReportStats
    {
        public TimeSpan ExecutionTime { get; set; }
    }
}
