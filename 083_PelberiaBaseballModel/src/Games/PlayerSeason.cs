namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A season a player played for a team, with the player's statistics of that season.
    /// </summary>
    public sealed class PlayerSeason
    {
        public PlayerSeason(Season season, Team team)
        {
            Season = season;
            Team = team;
        }

        public Season Season { get; }

        public Team Team { get; }

        /// <summary>The player who played the season.</summary>
        public EntityId Player { get; init; }

        public PlayerStatistics Statistics { get; set; } = new PlayerStatistics();
    }

    /// <summary>
    /// Pitching record: wins, losses, earned run average, games and games started.
    /// </summary>
    public sealed class PlayerStatistics
    {
        public int W { get; set; }
        public int L { get; set; }
        public float ERA { get; set; }
        public int G { get; set; }
        public int GS { get; set; }
        public int R { get; set; }
        public float H9 { get; set; }
        public int SO { get; set; }
    }
}
