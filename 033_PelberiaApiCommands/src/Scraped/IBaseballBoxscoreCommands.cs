/*
 * Declares a lookup of a scraped baseball boxscore by game and source.
 */
using LanvaLix;
using LanvaLix.Baseball;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped;

public interface IBaseballBoxscoreCommands : IReadWriteCommands<BaseballBoxscore>
{
    /// <summary>
    /// Needs both the game id and a Source, so one game can have a separate boxscore for each
    /// source.
    /// </summary>
    Task<Response<BaseballBoxscore>> GetByGame(string gameId, Source source, CancellationToken cancellationToken = default);
}
