namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Identifies a season a player played for a team, with the names to show for it.
    /// </summary>
    public sealed class PlayerSeasonId : IEquatable<PlayerSeasonId>
    {
        public EntityId Player { get; set; }

        public EntityId Team { get; set; }

        public EntityId Season { get; set; }

        public EntityId League { get; set; }

        public string Name { get; set; }

        public string SeasonName { get; set; }

        public string LeagueName { get; set; }

        public string TeamName { get; set; }

        public static PlayerSeasonId From(PlayerSeason playerSeason) => new PlayerSeasonId
        {
            Player = playerSeason.Player,
            Team = playerSeason.Team?.Id ?? EntityId.Empty,
            Season = playerSeason.Season?.Id ?? EntityId.Empty,
            League = playerSeason.Season?.League?.Id ?? EntityId.Empty,
            Name = playerSeason.Team?.FullName,
            SeasonName = playerSeason.Season?.Name,
            LeagueName = playerSeason.Season?.League?.Name,
        };

        /// <summary>
        /// The season a player played in a game: the player, the team of his side and the season
        /// of the game.
        /// </summary>
        public static PlayerSeasonId From(IReadOnlyGamePlayer gamePlayer) => new PlayerSeasonId
        {
            Player = gamePlayer.Player?.Id ?? EntityId.Empty,
            Name = gamePlayer.Player?.FullName,
            Team = gamePlayer.GameTeam?.Team?.Id ?? EntityId.Empty,
            TeamName = gamePlayer.GameTeam?.Team?.FullName,
            Season = gamePlayer.GameTeam?.Game?.Season?.Id ?? EntityId.Empty,
            SeasonName = gamePlayer.GameTeam?.Game?.Season?.Name,
            League = gamePlayer.GameTeam?.Game?.Season?.League?.Id ?? EntityId.Empty,
            LeagueName = gamePlayer.GameTeam?.Game?.Season?.League?.Name,
        };

        /// <summary>Two ids are the same season when player, team, season and league agree; the names only show it.</summary>
        public bool Equals(PlayerSeasonId other)
            => other is not null && Player == other.Player && Team == other.Team && Season == other.Season && League == other.League;

        public override bool Equals(object obj) => Equals(obj as PlayerSeasonId);

        public override int GetHashCode() => HashCode.Combine(Player, Team, Season, League);

        /// <summary>The name a filter facet over the id shows, as in the filter summary.</summary>
        public override string ToString() => Name;
    }
}
