/*
 * Holds the defensive count rankings shared by the player and team subclasses. Most are plain
 * count rankings for help actions, deflections, charges, rotations, turnovers, blocks, closeouts
 * and stops, with every RankingValues property left null until assigned.
 */
namespace LanvaLix.Basketball
{
    public abstract class DefensiveCountRankings : RankingsBase
    {
        public RankingValues TotalChancesRanking { get; set; }

        /// <summary>
        /// There are five HelpedBy rankings, one for each help style named.
        /// </summary>
        public RankingValues HelpedByStuntingRanking { get; set; }
        public RankingValues HelpedByTrappingRanking { get; set; }
        public RankingValues HelpedByDiggingRanking { get; set; }
        public RankingValues HelpedByLoadingUpRanking { get; set; }
        public RankingValues HelpedByZoningUpRanking { get; set; }

        public RankingValues DeflectionsRanking { get; set; }
        public RankingValues ChargesDrawnRanking { get; set; }
        public RankingValues RotationsRanking { get; set; }

        /// <summary>
        /// This is the only count that also has a PercentTime ranking.
        /// </summary>
        public RankingValues LiveBallTurnoversForcedRanking { get; set; }
        public RankingValues LiveBallTurnoversForcedPercentTimeRanking { get; set; }

        public RankingValues DeadBallTurnoversRanking { get; set; }
        public RankingValues BlocksRanking { get; set; }
        public RankingValues FullCloseoutsRanking { get; set; }
        public RankingValues FlyByCloseoutsRanking { get; set; }
        public RankingValues FullAndFlyByCloseoutsRanking { get; set; }

        public RankingValues StoppedDriveRanking { get; set; }
        public RankingValues StoppedPickRanking { get; set; }
        public RankingValues StoppedIsolationRanking { get; set; }
        public RankingValues StoppedPostRanking { get; set; }
    }
}
