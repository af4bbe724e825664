namespace LanvaLix.Basketball
{
    /// <summary>
    /// Adds the team-only opponent rebound percent to the shared rebound metrics.
    /// </summary>
    public class TeamReboundReportWithRanks : ReboundReportWithRanks
    {
        /// <summary>
        /// Number of team rebounds compared to total of team and opponent rebounds.
        /// </summary>
        public RankingValues<double?> TeamOpponentReboundsPercent { get; set; }
    }
}
