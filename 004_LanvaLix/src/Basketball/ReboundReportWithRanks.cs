namespace LanvaLix.Basketball
{
    /// <summary>
    /// Shared rebound metrics for player and team reports. Rates are nullable because a
    /// zero-opportunity denominator yields no value.
    /// </summary>
    public abstract class ReboundReportWithRanks : FeedReportWithRanks
    {
        /// <summary>
        /// Plain unranked count of rebounds secured by the team.
        /// </summary>
        public uint TeamRebounds { get; set; }

        /// <summary>
        /// Plain unranked count of rebounds secured by the opponent, the other side of TeamRebounds
        /// in TeamReboundsPercent.
        /// </summary>
        public uint TeamOpponentRebounds { get; set; }


        /// <summary>
        /// Total number of rebound events from the Team, Opponent, and Player on court all player rebound events
        /// </summary>
        public RankingValues<uint> TeamReboundsOpportunities { get; set; }

        /// <summary>
        /// Percent of time the team has the rebound opportunity in which the player is on the court.
        /// </summary>
        public RankingValues<double?> TeamReboundsOpportunitiesPercentTime { get; set; }

        /// <summary>
        /// Number of team rebounds compared to total of the team and opponent rebounds.
        /// </summary>
        public RankingValues<double?> TeamReboundsPercent { get; set; }

        /// <summary>
        /// Defensive contested3. Number of times players contested on Defense when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AverageDefPlayerContestedCount { get; set; }

        /// <summary>
        /// Offensive contested3. Number of times players contested on Offense when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AverageOffPlayerContestedCount { get; set; }

        /// <summary>
        /// Boxing out3. Number of times players are boxing out when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AveragePlayerBoxingOutCount { get; set; }

        /// <summary>
        /// Leaking out3. Number of times players are leaking out when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AveragePlayerLeakingOutCount { get; set; }

        /// <summary>
        /// Going for offensive rebound3. Number of times players are going for ORebs when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AveragePlayerWentForOrebCount { get; set; }

        /// <summary>
        /// Getting back3. Number of times players are getting back when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AveragePlayerGettingBackCount { get; set; }

        /// <summary>
        /// Crashing3. Number of times players are crashing when the player is on court / count of only players that appear in the event type during the game.
        /// </summary>
        public RankingValues<double?> AveragePlayerCrashingCount { get; set; }
    }
}
