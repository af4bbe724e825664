namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pitch limit figures of a report row.
    /// </summary>
    public class PitchLimitReportData
    {
    }
}
