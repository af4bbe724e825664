namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// A counted statistic of a report row, with the rates worked out from it.
    /// </summary>
    public class ReportCount
    {
        public int Count { get; set; }
        public double Avg { get; set; }
        public double BaBip { get; set; }
        public double Slg { get; set; }
    }
}
