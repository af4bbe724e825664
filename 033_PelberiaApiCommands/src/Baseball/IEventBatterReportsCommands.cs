/*
 * Generates paged per-player batter reports from expressions and a Source, with the same shape as
 * the base runner report.
 */
using LanvaLix;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball;

public interface IEventBatterReportsCommands<TPlayer> where TPlayer : LanvaLix.Sport.BatballPlayer
{
    Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(
        IEnumerable<string> expressions,
        Source source,
        int? skip = null,
        int? take = null,
        CancellationToken cancellationToken = default);
}
