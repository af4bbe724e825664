/*
 * Inherits the read-write commands for BaseballBoxscore and adds a lookup of one game's box score,
 * selected by game id and Source.
 */
using LanvaLix;
using LanvaLix.Baseball;

using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IBaseballBoxscoreCommands
        : IReadWriteCommands<BaseballBoxscore>
    {
        Task<Response<BaseballBoxscore>> GetByGame(
            string gameId,
            Source source,
            CancellationToken cancellationToken = default);
    }
}
