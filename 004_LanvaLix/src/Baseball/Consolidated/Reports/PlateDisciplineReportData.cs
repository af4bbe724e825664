namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Plate discipline figures of a report row, one counted statistic per pitch outcome.
    /// </summary>
    public class PlateDisciplineReportData
    {
        public int TotalPitches { get; set; }
        public ReportCount Pitches { get; set; }
        public ReportCount NoSwing { get; set; }
        public ReportCount Ball { get; set; }
        public ReportCount Strike { get; set; }
        public ReportCount Swing { get; set; }
        public ReportCount SwingAndMiss { get; set; }
        public ReportCount Foul { get; set; }
        public ReportCount Bip { get; set; }
    }
}
