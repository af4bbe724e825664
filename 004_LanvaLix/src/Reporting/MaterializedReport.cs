/*
 * Holds a report's name, its execution stats, result rows as dynamic objects and a grouped-results
 * flag; the dynamic rows get no compile-time member checks.
 */
using System.Collections.Generic;

namespace LanvaLix.Reporting
{
    public class MaterializedReport
    {
        public string Name { get; set; }

        public MaterializedReportStats Stats { get; set; }

        public List<dynamic> Results { get; set; }

        public bool HasGroupedResults { get; set; }
    }
}
