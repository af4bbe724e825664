/*
 * Read-only commands for baseball action entities, plus a paged, cancellable lookup by game and
 * source.
 */
using System;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballActionEventsCommands : IReadOnlyCommands<ActionEntity>
{
    /// <summary>
    /// Obsolete without the error flag, so callers still compile but get a warning.
    /// </summary>
    [Obsolete]
    System.Threading.Tasks.Task<PagedResponse<ActionEntity>> GetActionEventsByGameAsync(string gameId, Source source, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);
}
