/*
 * Loads teams by entity ids or by division, and loads team users as UserRef values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Security;

namespace Pelberia.Baseball.Data.Service;

public interface ITeamsDataService
{
    Task<IEnumerable<Team>> GetTeams(IEnumerable<EntityId> ids, CancellationToken cancellationToken = default);
    Task<IEnumerable<Team>> GetTeams(Division division, CancellationToken cancellationToken = default);
    /// <summary>
    /// Takes no team or filter argument, only a cancellation token.
    /// </summary>
    Task<IEnumerable<UserRef>> LoadTeamUsers(CancellationToken cancellationToken = default);
}
