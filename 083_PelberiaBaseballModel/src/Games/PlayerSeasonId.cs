namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Identifies a season a player played for a team, with the names to show for it.
    /// </summary>
    public sealed class PlayerSeasonId
    {
        public EntityId Player { get; set; }

        public EntityId Team { get; set; }

        public EntityId Season { get; set; }

        public EntityId League { get; set; }

        public string Name { get; set; }

        public string SeasonName { get; set; }

        public string LeagueName { get; set; }

        public static PlayerSeasonId From(PlayerSeason playerSeason) => new PlayerSeasonId
        {
            Team = playerSeason.Team?.Id ?? EntityId.Empty,
            Season = playerSeason.Season?.Id ?? EntityId.Empty,
            League = playerSeason.Season?.League?.Id ?? EntityId.Empty,
            Name = playerSeason.Team?.FullName,
            SeasonName = playerSeason.Season?.Name,
            LeagueName = playerSeason.Season?.League?.Name,
        };
    }
}
