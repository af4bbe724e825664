/*
 * Serves practice session players from the offline store on top of the generic child-data
 * provider, with S as shorthand for PracticeSessionPlayer. Each lookup by session, starting lineup
 * or player id returns an empty sequence for an empty id list and otherwise queries _store with a
 * predicate. Deletions go through the base class, and merge summaries are always empty here.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    using BaseProvider = LocalAggRootChildDataProvider<PracticeSessionPlayer>;
    using S = PracticeSessionPlayer;

    internal sealed class LocalPracticeSessionPlayersDataProvider
        : BaseProvider, IPracticeSessionPlayerDataProvider
    {
        internal LocalPracticeSessionPlayersDataProvider(
            IPermanentStore<S> store,
            IChangesStore<S> changeStore,
            IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        IPracticeSessionPlayerDataProvider IPracticeSessionPlayerDataProvider.Local => this;

        public Task<IEnumerable<S>> GetBySession(
            IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            return sessionIds.IsEmpty()
                ? Task.FromResult(Enumerable.Empty<S>())
                : _store.QueryAsync(p => sessionIds.Contains(p.Session.Id), cancellation);
        }

        public Task<IEnumerable<S>> GetStartingBySession(
            IEnumerable<string> sessionIds, CancellationToken cancellation = default)
        {
            // Example: a player in session "s1" whose Lineup is anything other than
            // BaseballLineupType.Starting is left out here, even though GetBySession for "s1"
            // would return that player.
            return sessionIds.IsEmpty()
                ? Task.FromResult(Enumerable.Empty<S>())
                : _store.QueryAsync(p => sessionIds.Contains(p.Session.Id) &&
                    p.Lineup == BaseballLineupType.Starting, cancellation);
        }

        public Task<IEnumerable<PracticeSessionPlayer>> GetById(
            IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            return ids.IsEmpty() ? Task.FromResult(Enumerable.Empty<S>()) : _store.QueryAsync(p => ids.Contains(p.Id), cancellation);
        }

        public Task DeleteBySession(IEnumerable<string> sessionIds, bool cleanChangeStore)
        {
            // GetBySession supplies the loader and the predicate repeats its Session.Id match, so
            // both select the same players.
            return DeleteByParent(
                sessionIds, cleanChangeStore,
                () => GetBySession(sessionIds), p => sessionIds.Contains(p.Session.Id));
        }

        /// <summary>
        /// Only the flattened player ids are used, and the session-id keys play no part in the
        /// deletion.
        /// </summary>
        Task IPracticeSessionPlayerDataProvider.Delete(
            IReadOnlyDictionary<string, IEnumerable<string>> sessionPlayerIdsBySessionId)
            => DeleteById(sessionPlayerIdsBySessionId.SelectMany(x => x.Value));

        Task<IEnumerable<MergePlayerSessionSummary>> IPracticeSessionPlayerDataProvider.GetMergeSummaries(string playerId, Datasource datasource, bool isBaseball, CancellationToken cancellation)
        {
            // No store query runs, and the player id, datasource and isBaseball arguments are
            // ignored.
            return Task.FromResult(Enumerable.Empty<MergePlayerSessionSummary>());
        }
    }
}
