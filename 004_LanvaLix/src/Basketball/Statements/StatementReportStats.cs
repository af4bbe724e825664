/*
 * Figures behind one statement: percent time and points per possession with their percentiles, a
 * specificity-level percentile, and integer counts of report events, Gp, total events and chances.
 */
namespace LanvaLix.Basketball.Statements
{
    public class StatementReportStats
    {       
        public double? PercentTime { get; set; }
        
        public double? PercentTimePercentile { get; set; }
        
        public double? SpecificityLevelPercentTimePercentile { get; set; }
        
        public double? PointsPerPossession { get; set; }

        public double? PointsPerPossessionPercentile { get; set; }

        public int ReportEvents { get; set; }

        public int Gp { get; set; }

        public int TotalEvents { get; set; }

        public int TotalChances { get; set; }
    }
}
