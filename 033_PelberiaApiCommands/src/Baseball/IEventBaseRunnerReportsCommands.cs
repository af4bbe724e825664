/*
 * Generates paged per-player base runner reports from expressions and a Source; the expressions
 * are taken as an IEnumerable rather than a List.
 */
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball;

public interface IEventBaseRunnerReportsCommands<TPlayer> where TPlayer : LanvaLix.Sport.BatballPlayer
{
    Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(
        IEnumerable<string> expressions,
        Source source,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);
}
