namespace LanvaLix.Basketball
{
    /// <summary>
    /// Raw counts here are plain unsigned numbers, not ranked; only the derived rates and distance
    /// carry rankings.
    /// </summary>
    public class PlayerReboundReportWithRanks : ReboundReportWithRanks
    {

        /// <summary>
        /// Total number of final rebounds by the team, on the offensive and defensive glass.
        /// </summary>
        public uint Rebounds { get; set; }

        /// <summary>
        /// Number of all player rebound events for the team.
        /// </summary>
        public uint TeamAllPlayerRebounds { get; set; }

        /// <summary>
        /// Number of all player rebound events for the team’s opponent.
        /// </summary>
        public uint TeamOpponentAllPlayerRebounds { get; set; }
        /// <summary>
        /// Number of team rebounds compared to total player rebounds for the team in which the player is on court.
        /// </summary>
        public RankingValues<double?> ReboundsPercent { get; set; }


        /// <summary>
        /// Sum of all distances the player traveled during the game, plus the distance the player traveled next to the event during the game.
        /// </summary>
        public RankingValues<double> DistanceCovered { get; set; }

        /// <summary>
        /// Number of team rebounds compared to total of team, opponent rebounds and player on court rebounds.
        /// </summary>
        public RankingValues<double?> TeamReboundsOffPercent { get; set; }
        
        /// <summary>
        /// on off percent team rebounds.
        /// </summary>
        public RankingValues<double?> TeamReboundsOnOffPercent { get; set; }

        /// <summary>
        /// Percent rebounds contested when player is on court for that team.
        /// </summary>
        public RankingValues<double?> ReboundsContestedFreq { get; set; }

        /// <summary>
        /// Percent rebounds uncontested when player is on court for that team.
        /// </summary>
        public RankingValues<double?> ReboundsUncontestedFreq { get; set; }

        /// <summary>
        /// Team all player opponent rebounds contested frequency.
        /// </summary>
        public RankingValues<double?> TeamOpponentAllPlayerReboundsContestedFreq { get; set; }

        /// <summary>
        /// Team all player opponent rebounds uncontested frequency.
        /// </summary>
        public RankingValues<double?> TeamOpponentAllPlayerReboundsUncontestedFreq { get; set; }

    }
}
