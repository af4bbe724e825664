namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Hitting figures of a report row, overall and per kind of ball in play.
    /// </summary>
    public class HittingReportData
    {
        public HittingGrid Overall { get; set; }
        public HittingGrid GroundBall { get; set; }
        public HittingGrid LineDrive { get; set; }
        public HittingGrid FlyBall { get; set; }
        public HittingGrid Flare { get; set; }
        public HittingGrid PopUp { get; set; }
        public HittingGrid Bunt { get; set; }
        public HittingGrid Other { get; set; }
    }
}
