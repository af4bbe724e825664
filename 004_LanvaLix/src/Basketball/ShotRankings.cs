/*
 * Abstract shot rankings, each a rank with a nullable percentile, for volume, time share, points
 * per shot, field-goal percentages and rates, assists and blocked shots. The player subclass adds
 * three entries and the team subclass adds none.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public abstract class ShotRankings : RankingsBase
    {
        public RankingValues TotalShotsRanking { get; set; }

        public RankingValues FgAttemptRanking { get; set; }

        public RankingValues PercentTimeRanking { get; set; }

        public RankingValues PointsPerShotRanking { get; set; }

        public RankingValues FgPercentageRanking { get; set; }

        public RankingValues FgPercentageEffectiveRanking { get; set; }

        public RankingValues Fg2PercentageRanking { get; set; }

        public RankingValues Fg2RateRanking { get; set; }

        public RankingValues Fg3PercentageRanking { get; set; }

        public RankingValues Fg3RateRanking { get; set; }

        public RankingValues AssistPercentRanking { get; set; }

        public RankingValues AssistOpportunityRanking { get; set; }

        public RankingValues BlockedShotPercentRanking { get; set; }
    }
}
