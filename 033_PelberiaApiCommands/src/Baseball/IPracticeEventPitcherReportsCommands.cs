/*
 * Asynchronous contract that turns expression strings and a Source into a paged set of
 * EventPlayerReport entries for a chosen BatballPlayer subtype.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{

    public interface IPracticeEventPitcherReportsCommands<TPlayer> where TPlayer : BatballPlayer
    {
        Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
