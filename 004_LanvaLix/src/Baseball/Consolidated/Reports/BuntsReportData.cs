namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Bunt figures of a report row: all bunts, sacrifice attempts by kind and attempts for a hit by kind.
    /// </summary>
    public class BuntsReportData
    {
        public BuntsOverallGrid Overall { get; set; }
        public SacrificeBuntGrid SacrificeBuntAttemptAll { get; set; }
        public SacrificeBuntGrid SacrificeBuntAttemptNormal { get; set; }
        public SacrificeBuntGrid SacrificeBuntAttemptSafety { get; set; }
        public SacrificeBuntGrid SacrificeBuntAttemptSuicide { get; set; }
        public HitBuntGrid HitBuntAttemptAll { get; set; }
        public HitBuntGrid HitBuntAttemptStandard { get; set; }
        public HitBuntGrid HitBuntAttemptDrag { get; set; }
        public HitBuntGrid HitBuntAttemptPush { get; set; }
    }
}
