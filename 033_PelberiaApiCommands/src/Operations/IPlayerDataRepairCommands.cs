/*
 * Declares baseball player data repair. It summarises a player's events over a date range,
 * previews moving a player's data to another player in selected games, and runs that move.
 */
using LanvaLix;
using LanvaLix.Operations.Baseball;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    public interface IPlayerDataRepairCommands : IReadWriteCommands<BaseballPlayerRepairStats>
    {
        /// <summary>
        /// The date range and source are required; the league and season filters default to null.
        /// </summary>
        Task<Response<BaseballPlayerEventSummary>> GetPlayerEventSummary(string playerId, DateTime dateFrom, DateTime dateTo, Source source, string leagueId = null, string seasonId = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same arguments as RepairPlayer and returns the same stats type, so a caller
        /// can show the preview and then run the repair with the same inputs.
        /// </summary>
        Task<Response<BaseballPlayerRepairStats>> GetPlayerRepairChangesPreview(string currentPlayerId, string newPlayerId, ICollection<string> gameIds,
            CancellationToken cancellationToken = default);

        Task<Response<BaseballPlayerRepairStats>> RepairPlayer(string currentPlayerId, string newPlayerId, ICollection<string> gameIds,
            CancellationToken cancellationToken = default);
    }
}
