/*
 * Player contract that inherits read and write operations over Player and adds a paged team
 * lookup, a per-player delete check and a bulk update of external ids.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPlayersCommands : IReadWriteCommands<Player>, IReadOnlyCommands<Player>
    {
        Task<PagedResponse<Player>> GetCurrentUserTeamPlayersWithoutRoster(int? skip = default, int? take = default, CancellationToken cancellationToken = default);

        Task<bool> SafeToDelete(string playerId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The dictionary maps each string key to a sequence of ExternalSourceId values, all tied
        /// to the single ExternalSourceType argument.
        /// </summary>
        Task UpdateExternalIds(ExternalSourceType type, Dictionary<string, IEnumerable<ExternalSourceId>> dict, CancellationToken cancellationToken = default);
    }
}
