/*
 * Abstract ranked-statistics shape for handoffs, inherited unchanged by the player and team
 * handoff reports. Each property pairs a value with its rank and percentile. The total is a uint
 * count and the rest are nullable double rates split by finish type, followed by a second block of
 * Passer-prefixed entries that repeats part of that breakdown.
 */
namespace LanvaLix.Basketball
{
    public abstract class HandoffReportWithRanks : FeedReportWithRanks
    {
        /// <summary>
        /// A struct property hands back a copy, so a new rank is set by assigning a whole new
        /// value; writing report.TotalHandoffs.Rank = 1 does not compile.
        /// </summary>
        public RankingValues<uint> TotalHandoffs { get; set; }

        public RankingValues<double?> PercentTime { get; set; }

        public RankingValues<double?> PointsPerPossession { get; set; }

        public RankingValues<double?> PassToPasserPercentTime { get; set; }     

        public RankingValues<double?> AtRimPercentTime { get; set; }

        public RankingValues<double?> AtRimPointsPerPossession { get; set; }

        public RankingValues<double?> MidrangePercentTime { get; set; }

        public RankingValues<double?> MidrangePointsPerPossession { get; set; }

        public RankingValues<double?> ThreePointAttemptPercentTime { get; set; }
   
        public RankingValues<double?> ThreePointAttemptPointsPerPossession { get; set; }
       
        public RankingValues<double?> Assist2AttemptPercentTime { get; set; }

        public RankingValues<double?> Assist2AttemptPointsPerPossession { get; set; }

        public RankingValues<double?> Assist3AttemptPercentTime { get; set; }
        
        public RankingValues<double?> Assist3AttemptPointsPerPossession { get; set; }
        
        public RankingValues<double?> FoulPercentTime { get; set; }

        public RankingValues<double?> FoulPointsPerPossession { get; set; }

        public RankingValues<double?> TurnoverPercentTime { get; set; }

        /// <summary>
        /// The Passer block repeats the at-rim, midrange, three-point, foul and turnover measures.
        /// It names the three-point pair Shot3Attempt rather than ThreePointAttempt, so code that
        /// matches properties by name must handle both spellings.
        /// </summary>
        public RankingValues<double?> PasserShot3AttemptPercentTime { get; set; }

        public RankingValues<double?> PasserShot3AttemptPointsPerPossession {  get; set; }

        public RankingValues<double?> PasserFoulPercentTime { get; set; }

        public RankingValues<double?> PasserFoulPointsPerPossession { get; set; }

        public RankingValues<double?> PasserTurnoverPercentTime { get; set; }

        public RankingValues<double?> PasserAtRimPercentTime { get; set; }

        public RankingValues<double?> PasserAtRimPointsPerPossession { get; set; }

        public RankingValues<double?> PasserMidrangePercentTime { get; set; }

        public RankingValues<double?> PasserMidrangePointsPerPossession { get; set; }
    }
}
