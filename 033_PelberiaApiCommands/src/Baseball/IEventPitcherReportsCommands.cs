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

    public interface IEventPitcherReportsCommands<TPlayer> where TPlayer : BatballPlayer
    {
        /// <summary>
        /// Omitted skip and take arrive as null, so paging defaults are left to the implementer.
        /// </summary>
        Task<PagedResponse<EventPlayerReport<TPlayer>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
