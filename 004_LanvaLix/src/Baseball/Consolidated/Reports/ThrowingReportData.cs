namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Throwing figures of a report row, overall and per throw outcome.
    /// </summary>
    public class ThrowingReportData
    {
        public ThrowingGrid Overall { get; set; }
        public ThrowingGrid BipSafe { get; set; }
        public ThrowingGrid BipOut { get; set; }
        public ThrowingGrid BipThrowingError { get; set; }
    }
}
