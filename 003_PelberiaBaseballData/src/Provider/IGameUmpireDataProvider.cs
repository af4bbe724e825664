/*
 * Declares batched asynchronous reads and writes for umpires in baseball games, keyed either by
 * game id or by umpire id.
 */
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IGameUmpireDataProvider
    {
        IGameUmpireDataProvider Local { get; }

        Task<IEnumerable<BaseballGameUmpire>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballGameUmpire>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task Insert(IEnumerable<BaseballGameUmpire> gameUmpires);

        Task Update(IEnumerable<BaseballGameUmpire> gameUmpires);

        Task DeleteById(IEnumerable<string> gameUmpireIds);

        /// <summary>
        /// cleanChangeStore defaults to false, so callers that omit it pass false.
        /// </summary>
        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore = false);
    }
}
