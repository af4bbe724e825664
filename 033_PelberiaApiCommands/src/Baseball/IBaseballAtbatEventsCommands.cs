/*
 * Read-only commands for baseball at-bat entities, plus a paged, cancellable lookup by game and
 * source.
 */
using System;
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballAtbatEventsCommands : IReadOnlyCommands<AtbatEntity>
{
    /// <summary>
    /// Obsolete without the error flag, so callers still compile but get a warning.
    /// </summary>
    [Obsolete]
    System.Threading.Tasks.Task<PagedResponse<AtbatEntity>> GetAtbatEventsByGameAsync(string gameId, Source source, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);
}
