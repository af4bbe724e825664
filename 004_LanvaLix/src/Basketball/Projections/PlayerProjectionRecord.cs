/*
 * One player's row in a projections table: a ranking position, player, number and team references,
 * then for each statistic a nullable value followed by its nullable percentile, and finally
 * eligibility year and height. A null value or percentile means no figure is set for that
 * statistic.
 */
namespace LanvaLix.Basketball.Projections
{
    public class PlayerProjectionRecord
    {
        /// <summary>
        /// Unlike every other figure here, the ranking is a non-nullable int, so each record holds
        /// one even when all stats are null.
        /// </summary>
        public int SparseRanking { get; set; }
        public BasicMonikerRef Player { get; set; }
        public int? PlayerNumber { get; set; }
        public Sport.TeamRef Team { get; set; }
        /// <summary>
        /// Each statistic from here on is paired with a Percentile property directly after it;
        /// adding a statistic means adding both so the pairs stay aligned.
        /// </summary>
        public double? OffensivePoints { get; set; }
        public double? OffensivePointsPercentile { get; set; }
        public double? OffensivePossessions { get; set; }
        public double? OffensivePossessionsPercentile { get; set; }
        public double? OffensiveAssists { get; set; }
        public double? OffensiveAssistsPercentile { get; set; }
        public double? OffensiveRebounds { get; set; }
        public double? OffensiveReboundsPercentile { get; set; }
        public double? DefensiveRebounds { get; set; }
        public double? DefensiveReboundsPercentile { get; set; }
        public double? Steals { get; set; }
        public double? StealsPercentile { get; set; }
        public double? Blocks { get; set; }
        public double? BlocksPercentile { get; set; }
        public double? Turnovers { get; set; }
        public double? TurnoversPercentile { get; set; }
        public double? PointsPerPossession { get; set; }
        public double? PointsPerPossessionPercentile { get; set; }
        public double? FgPercent { get; set; }
        public double? FgPercentPercentile { get; set; }
        public double? Offensive3PointsPercent { get; set; }
        public double? Offensive3PointsPercentPercentile { get; set; }
        public double? FtPercent { get; set; }
        public double? FtPercentPercentile { get; set; }
        /// <summary>
        /// On-ball and off-ball points per possession are kept as separate pairs next to the
        /// overall PointsPerPossession.
        /// </summary>
        public double? PointsPerPossessionOnBall { get; set; }
        public double? PointsPerPossessionOnBallPercentile { get; set; }
        public double? PointsPerPossessionOffBall { get; set; }
        public double? PointsPerPossessionOffBallPercentile { get; set; }
        public double? OffensiveShotQuality { get; set; }
        public double? OffensiveShotQualityPercentile { get; set; }
        public double? OffensiveShotMaking { get; set; }
        public double? OffensiveShotMakingPercentile { get; set; }
        public double? Offensive3PointsAttemptRate { get; set; }
        public double? Offensive3PointsAttemptRatePercentile { get; set; }
        public double? TurnoverPercent { get; set; }
        public double? TurnoverPercentPercentile { get; set; }
        public double? OffensiveFtPercent { get; set; }
        public double? OffensiveFtPercentPercentile { get; set; }
        /// <summary>
        /// Made and attempt counts are nullable doubles rather than integers, so fractional
        /// projected amounts can be stored.
        /// </summary>
        public double? Shot2Made { get; set; }
        public double? Shot2MadePercentile { get; set; }
        public double? Shot2Attempt { get; set; }
        public double? Shot2AttemptPercentile { get; set; }
        public double? Shot3Made { get; set; }
        public double? Shot3MadePercentile { get; set; }
        public double? Shot3Attempt { get; set; }
        public double? Shot3AttemptPercentile { get; set; }
        public double? FgMade { get; set; }
        public double? FgMadePercentile { get; set; }
        public double? FgAttempt { get; set; }
        public double? FgAttemptPercentile { get; set; }
        public double? FtMade { get; set; }
        public double? FtMadePercentile { get; set; }
        public double? FtAttempt { get; set; }
        public double? FtAttemptPercentile { get; set; }
        /// <summary>
        /// Nullable enum, so a record may omit the eligibility year.
        /// </summary>
        public EligibilityYear? EligibilityYear { get; set; }
        /// <summary>
        /// Nullable integer; null means no height is recorded.
        /// </summary>
        public int? PlayerHeight { get; set; }
    }
}
