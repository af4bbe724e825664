/*
 * Game-level report contract over a BatballGame subtype, offered both as a paged GenerateReport
 * and as an unpaged GenerateServerReport.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Sport.Baseball;
using LanvaLix.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IEventGameReportsCommands<TGame> where TGame : BatballGame
    {
        Task<PagedResponse<EventGameReport<TGame>>> GenerateReport(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes no skip or take and returns a plain List, so the caller gets no paging envelope.
        /// </summary>
        Task<List<EventGameReport<TGame>>> GenerateServerReport(IEnumerable<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
