namespace LanvaLix.Basketball
{
    /// <summary>
    /// Extends the shared shot report with ranked player-only rates for assists, blocks and on/off
    /// at-rim attempts.
    /// </summary>
    public class PlayerShotReportWithRanks : ShotReportWithRanks
    {
        /// <summary>
        /// Assist on made shots by the player on court / total events per game that the player is on the court
        /// </summary>
        public RankingValues<double?> PlayerAssistPercent { get; set; }

        /// <summary>
        /// Blocks on missed shots by the player on court / Total events per game that the player is on the court
        /// </summary>
        public RankingValues<double?> PlayerBlockPercent { get; set; }

        /// <summary>
        /// Offensive At-Rim shot attempts by team compared to team ‘On court – Off court’ at-rim shot attempts.
        /// </summary>
        public RankingValues<double?> PlayerFgaAtRimOnOffPercent { get; set; }
    }
}
