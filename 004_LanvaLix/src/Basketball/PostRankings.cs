/*
 * Abstract rankings for post plays, shared by the player and team subclasses. Every entry is a
 * rank with a nullable percentile. They are grouped into totals, finish types, assist two- and
 * three-point attempts, fouls and turnovers.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class PostRankings : RankingsBase
    {
        public RankingValues TotalPostsRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }

        public RankingValues PointsPerPossessionRanking { get; set; }

        /// <summary>
        /// Finish types come as percent-of-time and points-per-possession pairs; only
        /// TurnoverPercentTime has no efficiency partner.
        /// </summary>
        public RankingValues LayupDunkPercentTimeRanking { get; set; }

        public RankingValues LayupDunkPointsPerPossessionRanking { get; set; }

        public RankingValues HookTurnaroundPercentTimeRanking { get; set; }

        public RankingValues HookTurnaroundPointsPerPossessionRanking { get; set; }

        public RankingValues JumperPercentTimeRanking { get; set; }

        public RankingValues JumperPointsPerPossessionRanking { get; set; }

        public RankingValues Assist2AttemptPercentTimeRanking { get; set; }

        public RankingValues Assist2AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues Assist3AttemptPercentTimeRanking { get ; set; }

        public RankingValues Assist3AttemptPointsPerPossessionRanking { get; set; }

        public RankingValues FoulPercentTimeRanking { get; set; }

        public RankingValues FoulPointsPerPossessionRanking { get; set; }

        public RankingValues TurnoverPercentTimeRanking { get; set; }
    }
}
