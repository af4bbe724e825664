/*
 * A team cache that can be filled from one league, several leagues or a list of team ids, then
 * queried with HasTeam or GetTeam.
 */
namespace TelvaRia.Model.Services;

using TelvaRia.Model.Games;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public interface ITeamsCache : ICache
{
    /// <summary>
    /// This is synchronous, unlike the other members.
    /// </summary>
    bool HasTeam(EntityId teamId);

    Task EnsureTeamsCached(EntityId leagueId, CancellationToken cancellationToken = default);

    Task EnsureTeamsCached(IReadOnlyCollection<EntityId> leaguesIds, CancellationToken cancellationToken = default);

    Task EnsureTeamsCachedByIds(IReadOnlyCollection<EntityId> teamIds, CancellationToken cancellationToken = default);

    Task<Team> GetTeam(EntityId teamId, CancellationToken cancellationToken = default);
}
