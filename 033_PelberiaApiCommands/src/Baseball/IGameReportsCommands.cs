/*
 * Contract that queries GameReport entries for a BatballGame subtype by expression strings and a
 * Source, returning a paged response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IGameReportsCommands<TGame> where TGame : BatballGame
    {
        Task<PagedResponse<GameReport<TGame>>> StartedGames(IEnumerable<string> expressions, Source source, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
    }
}
