/*
 * Declares sport lookups for leagues, seasons and teams in three forms: plain, Scoped, and
 * ForUserTeam. The ForUserTeam form also takes includeCopied. League lookups and most season team
 * lookups take an isBaseball flag, while season lookups and league team lookups take only an
 * EntityId.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Service;

public interface ISportDataServiceBase
{
    Task<IEnumerable<League>> GetLeagues(bool isBaseball, CancellationToken cancellationToken = default);

    Task<IEnumerable<League>> GetScopedLeagues(bool isBaseball, CancellationToken cancellationToken = default);

    /// <summary>
    /// Only this lookup also takes a loadingGames flag.
    /// </summary>
    Task<IEnumerable<League>> GetLeaguesForUserTeam(bool isBaseball, bool includeCopied, bool loadingGames, CancellationToken cancellationToken = default);

    Task<IEnumerable<Season>> GetSeasons(EntityId leagueId, CancellationToken cancellationToken = default);
    
    Task<IEnumerable<Season>> GetScopedSeasons(EntityId leagueId, CancellationToken cancellationToken = default);

    Task<IEnumerable<Season>> GetSeasonsForUserTeam(EntityId leagueId, bool includeCopied, CancellationToken cancellationToken = default);

    Task<IEnumerable<Team>> GetTeamsByLeague(EntityId leagueId, CancellationToken cancellationToken = default);

    Task<IEnumerable<Team>> GetTeamsBySeason(Boolean isBaseball, EntityId seasonId, CancellationToken cancellationToken = default);

    Task<IEnumerable<Team>> GetScopedTeamsBySeason(Boolean isBaseball, EntityId seasonId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other two season team lookups, takes no isBaseball flag.
    /// </summary>
    Task<IEnumerable<Team>> GetTeamsBySeasonForUserTeam(EntityId seasonId, bool includeCopied, CancellationToken cancellationToken = default);
}
