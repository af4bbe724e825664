/*
 * Player shot rankings: every shared shot ranking plus player assist, block and at-rim on-off
 * shares.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class PlayerShotRankings : ShotRankings
    {
        public RankingValues PlayerAssistPercentRanking { get; set; }

        public RankingValues PlayerBlockPercentRanking { get; set; }

        public RankingValues PlayerFgaAtRimOnOffPercentRanking { get; set; }
    }
}
