/*
 * Declares batched asynchronous reads and writes for players taking part in baseball games, plus
 * merge summaries for one player.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IGamePlayerDataProvider
    {
        IGamePlayerDataProvider Local { get; }

        Task<IEnumerable<BaseballGamePlayer>> GetByGame(IEnumerable<string> gameIds, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballGamePlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task Insert(IEnumerable<BaseballGamePlayer> gamePlayers);

        Task Update(IEnumerable<BaseballGamePlayer> gamePlayers);

        Task DeleteById(IEnumerable<string> gamePlayerIds);

        /// <summary>
        /// Unlike the umpire contract, cleanChangeStore has no default here, so every caller must
        /// pass it.
        /// </summary>
        Task DeleteByGame(IEnumerable<string> gameIds, bool cleanChangeStore);

        /// <summary>
        /// Keys are game ids, and each value holds the game player ids to delete within that game.
        /// </summary>
        Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> gamePlayerIdsByGameId);

        Task Undelete(IEnumerable<string> gamePlayerIds);

        Task<IEnumerable<MergePlayerGameSummary>> GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation = default);

        Task<IEnumerable<BaseballGamePlayer>> GetExternalById(IEnumerable<string> ids, CancellationToken cancellation = default);
    }
}
