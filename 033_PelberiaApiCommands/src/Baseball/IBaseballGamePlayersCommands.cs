/*
 * Defines the game-player commands. On top of generic read/write for TGamePlayer, they read game
 * players by game, by personal details and team, or as season lineups. They list batters and
 * pitchers for a season and team, either alone or matched against one opposing player. They also
 * restore records by id and fetch external records by id.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball;


/// <summary>
/// Because TGamePlayer is bound to the same TPlayer, the batter and pitcher queries below return
/// TPlayer while the game-scoped queries return TGamePlayer.
/// </summary>
public interface IBaseballGamePlayersCommands<TPlayer, TGamePlayer> : IReadWriteCommands<TGamePlayer>
	where TPlayer : LanvaLix.Sport.BatballPlayer
	where TGamePlayer : LanvaLix.Sport.BatballGamePlayer<TPlayer>
{

    Task<PagedResponse<TGamePlayer>> GetByGame(string gameid, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    Task<PagedResponse<TGamePlayer>> GetByPersonalDetailsAndTeam(SearchGamePlayersParams searchParams, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// activeOnly has no default and this query has no skip or take, so every call must state the
    /// flag.
    /// </summary>
    Task<PagedResponse<TGamePlayer>> GetLineupsByTeamInSeason(string seasonId, string teamId, bool activeOnly, CancellationToken cancellationToken = default);
    
    Task<PagedResponse<TPlayer>> GetBatters(string seasonId, string teamId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    Task<PagedResponse<TPlayer>> GetPitchers(string seasonId, string teamId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// GetBattersByPitcher and GetPitchersByBatter mirror each other: the team id belongs to the
    /// side being listed, and the player id fixes the single opponent.
    /// </summary>
    Task<PagedResponse<TPlayer>> GetBattersByPitcher(string seasonId, string batterTeamId, string pitcherPlayerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    Task<PagedResponse<TPlayer>> GetPitchersByBatter(string seasonId, string pitcherTeamId, string batterPlayerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);

    /// <summary>
    /// GetByPlayer returns the concrete GamePlayer&lt;Player&gt; rather than TGamePlayer, so its
    /// results do not follow the container's type parameters.
    /// </summary>
    Task<PagedResponse<GamePlayer<Player>>> GetByPlayer(string playerId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    Task<IEnumerable<TGamePlayer>> GetExternalByIds(IEnumerable<string> ids, CancellationToken cancellationToken = default);

    /// <summary>
    /// What merging the player would change, one summary per game of the given data source.
    /// </summary>
    Task<Response<IEnumerable<MergePlayerGameSummary>>> GetMergeSummaries(string playerId, LanvaLix.Baseball.Consolidated.Source.Datasource datasource, bool isBaseball, CancellationToken cancellation = default);
}
