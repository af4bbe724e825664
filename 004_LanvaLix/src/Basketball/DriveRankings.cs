/*
 * Holds the drive rankings shared by PlayerDriveRankings and TeamDriveRankings, each one a
 * RankingValues property that stays null until set. After the totals, each shot and pass outcome
 * pairs a PercentTime ranking with a PointsPerPossession ranking.
 */
namespace LanvaLix.Basketball
{
    public abstract class DriveRankings : RankingsBase
    {
        public RankingValues TotalDrivesRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }
        public RankingValues PointsPerPossessionRanking { get; set; }

        public RankingValues AtRimPercentTimeRanking { get; set; }
        public RankingValues AtRimPointsPerPossessionRanking { get; set; }

        public RankingValues FloaterPercentTimeRanking { get; set; }
        public RankingValues FloaterPointsPerPossessionRanking { get; set; }

        public RankingValues JumperPercentTimeRanking { get; set; }
        public RankingValues JumperPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// The PassTo groups split by two- and three-point attempts, just as the shot groups above
        /// split by shot type.
        /// </summary>
        public RankingValues PassToShot2AttemptPercentTimeRanking { get; set; }
        public RankingValues PassToShot2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues PassToShot3AttemptPercentTimeRanking { get; set; }
        public RankingValues PassToShot3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues FoulPercentTimeRanking { get; set; }
        public RankingValues FoulPointsPerPossessionRanking { get; set; }

        /// <summary>
        /// From here to the end of the class, each outcome has only a PercentTime ranking with no
        /// points partner.
        /// </summary>
        public RankingValues TurnoverPercentTimeRanking { get; set; }

        public RankingValues PassPercentTimeRanking { get; set; }

        public RankingValues DeadBallPercentTimeRanking { get; set; }
        public RankingValues TimeoutPercentTimeRanking { get; set; }

        public RankingValues DefensiveFoulDrawnPercentTimeRanking { get; set; }

        public RankingValues IndirectOtherPercentTimeRanking { get; set; }
    }
}
