namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Fielding figures of a report row, overall and per kind of ball in play.
    /// </summary>
    public class FieldingReportData
    {
        public FieldingGrid Overall { get; set; }
        public FieldingGrid FlyBall { get; set; }
        public FieldingGrid LineDrive { get; set; }
        public FieldingGrid PopUp { get; set; }
        public FieldingGrid GroundBall { get; set; }
        public FieldingGrid Flare { get; set; }
        public FieldingGrid Bunt { get; set; }
        public FieldingGrid Other { get; set; }
    }
}
