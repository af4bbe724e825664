/*
 * Pitch-game report contract over a BatballGame subtype, with a paged GenerateReport and an
 * unpaged GenerateServerReport.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IPitchGameReportsCommands<TGame> where TGame : BatballGame
    {
        /// <summary>
        /// Skip and take have no default, so callers must supply them, even if only as null.
        /// </summary>
        Task<PagedResponse<PitchGameReport<TGame>>> GenerateReport(List<string> expressions, Source source, int? skip, int? take, CancellationToken cancellationToken = default);
        Task<List<PitchGameReport<TGame>>> GenerateServerReport(List<string> expressions, Source source, CancellationToken cancellationToken = default);
    }
}
