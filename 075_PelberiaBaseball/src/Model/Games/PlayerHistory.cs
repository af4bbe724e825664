using System.Linq;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games;

/// <summary>
/// The seasons a player played, each for a team, and the leagues of those seasons with the
/// player's statistics in each league. A league is listed once the first season of it is added.
/// </summary>
public sealed class PlayerHistory
{
    private readonly ReactiveList<PlayerLeague> _leagues = new();

    public PlayerHistory(EntityId player)
    {
        Player = player;
        Seasons = new PlayerSeasonsCollection(this);
    }

    /// <summary>The player whose seasons these are.</summary>
    public EntityId Player { get; }

    public IPlayerSeasonsCollection Seasons { get; }

    public IReadOnlyReactiveList<PlayerLeague> Leagues => _leagues;

    /// <summary>
    /// Forgets all seasons and leagues, before the history is loaded again.
    /// </summary>
    public void Reset()
    {
        Seasons.Clear();
        _leagues.Clear();
    }

    private void AddLeagueOf(Season season)
    {
        var league = season?.League;
        if (league is not null && !_leagues.Any(l => l.League.Id == league.Id))
            _leagues.Add(new PlayerLeague(league));
    }

    private sealed class PlayerSeasonsCollection : ReactiveList<PlayerSeason>, IPlayerSeasonsCollection
    {
        private readonly PlayerHistory _history;

        public PlayerSeasonsCollection(PlayerHistory history) => _history = history;

        /// <summary>
        /// The mean of each statistic over the seasons; all zero while there is none.
        /// </summary>
        public PlayerStatistics Average => Count == 0
            ? new PlayerStatistics()
            : new PlayerStatistics
            {
                W = (int)Math.Round(Enumerable.Average(this, s => s.Statistics.W)),
                L = (int)Math.Round(Enumerable.Average(this, s => s.Statistics.L)),
                ERA = Enumerable.Average(this, s => s.Statistics.ERA),
                G = (int)Math.Round(Enumerable.Average(this, s => s.Statistics.G)),
                GS = (int)Math.Round(Enumerable.Average(this, s => s.Statistics.GS)),
            };

        public PlayerSeason Add(Season season, Team team)
        {
            var playerSeason = new PlayerSeason(season, team) { Player = _history.Player };
            Add(playerSeason);
            _history.AddLeagueOf(season);
            return playerSeason;
        }

        public PlayerSeasonId[] GetIds() => this.Select(s => PlayerSeasonId.From(s)).ToArray();
    }
}

/// <summary>
/// A league a player played in, with the player's statistics in it.
/// </summary>
public sealed class PlayerLeague
{
    public PlayerLeague(League league)
    {
        League = league;
    }

    public League League { get; }

    public PlayerStatistics Statistics { get; } = new PlayerStatistics();
}
