/*
 * Player chance rankings: the inherited chance rankings plus a usage-percent ranking.
 */
namespace LanvaLix.Basketball
{
    public class PlayerChanceRankings : ChanceRankings
    {
        public RankingValues UsagePercentRanking { get; set; }
    }
}
