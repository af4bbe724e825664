/*
 * Groups a report row's pitching figures into fourteen PitchingGrid properties, one overall and
 * one per outcome. Each grid splits its count into AllPitches, Fastballs, BreakingBalls, OffSpeed
 * and Other.
 */
namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pitching figures of a report row, overall and per pitch outcome.
    /// </summary>
    public class PitchingReportData
    {
        /// <summary>
        /// Each grid is a reference that stays null until assigned, so callers must check it before
        /// reading its counts.
        /// </summary>
        public PitchingGrid Overall { get; set; }
        public PitchingGrid Ball { get; set; }
        public PitchingGrid Strike { get; set; }
        public PitchingGrid Swing { get; set; }
        public PitchingGrid SwingAndMiss { get; set; }
        public PitchingGrid Foul { get; set; }
        public PitchingGrid Bip { get; set; }
        public PitchingGrid GroundBall { get; set; }
        public PitchingGrid LineDrive { get; set; }
        public PitchingGrid FlyBall { get; set; }
        public PitchingGrid Flare { get; set; }
        public PitchingGrid PopUp { get; set; }
        public PitchingGrid Bunt { get; set; }
        public PitchingGrid Other { get; set; }
    }
}
