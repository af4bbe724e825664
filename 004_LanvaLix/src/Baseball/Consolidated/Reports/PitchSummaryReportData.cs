namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pitch summary figures of a report row, overall and per pitch outcome.
    /// </summary>
    public class PitchSummaryReportData
    {
        public PitchSummaryGrid Overall { get; set; }
        public PitchSummaryGrid Ball { get; set; }
        public PitchSummaryGrid Strike { get; set; }
        public PitchSummaryGrid Swing { get; set; }
        public PitchSummaryGrid Miss { get; set; }
        public PitchSummaryGrid Chase { get; set; }
        public PitchSummaryGrid Bip { get; set; }
    }
}
