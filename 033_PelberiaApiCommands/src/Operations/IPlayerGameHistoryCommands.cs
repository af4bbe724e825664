using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// History typed on a Player subtype.
/// </summary>
public interface IPlayerGameHistoryCommands<T> : ICommandsBase<PlayerGameHistory<T>> where T : Player
{
    /// <summary>
    /// Returns the player's game history (adjusted team scores and opponents).
    /// </summary>
    Task<Response<IList<PlayerGameHistory<T>>>> GetPlayerHistory(string playerId, DateTime? from, DateTime? to, CancellationToken cancellationToken = default);
}
