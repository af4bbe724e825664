/*
 * Declares batched asynchronous reads and writes for players in practice sessions. It also
 * declares a separate read of starting players and merge summaries for one player.
 */
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IPracticeSessionPlayerDataProvider
    {
        IPracticeSessionPlayerDataProvider Local { get; }

        Task<IEnumerable<PracticeSessionPlayer>> GetBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task<IEnumerable<PracticeSessionPlayer>> GetStartingBySession(IEnumerable<string> sessionIds, CancellationToken cancellation = default);

        Task<IEnumerable<PracticeSessionPlayer>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        Task Insert(IEnumerable<PracticeSessionPlayer> sessionPlayers);

        Task Update(IEnumerable<PracticeSessionPlayer> sessionPlayers);

        Task DeleteById(IEnumerable<string> sessionPlayerIds);

        /// <summary>
        /// cleanChangeStore has no default, so callers must pass it.
        /// </summary>
        Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore);

        /// <summary>
        /// Keys are session ids, and each value holds the session player ids to delete within that
        /// session.
        /// </summary>
        Task Delete(IReadOnlyDictionary<string, IEnumerable<string>> sessionPlayerIdsBySessionId);

        Task Undelete(IEnumerable<string> sessionPlayerIds);

        /// <summary>
        /// Takes one player id, a Datasource and an isBaseball flag, and returns
        /// MergePlayerSessionSummary items.
        /// </summary>
        Task<IEnumerable<MergePlayerSessionSummary>> GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation = default);
    }
}
