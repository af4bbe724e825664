/*
 * Serves shared practice sessions from the permanent store inherited from LocalDataProviderBase.
 * Lookups by id go straight to the store. The by-team and to-team listings query the store first
 * and then filter the results in memory. Deletion removes the sessions a team shared for a given
 * practice session id. Copy, CopyPracticeSessions and GetCopySharedPracticeSessionsRequest throw
 * NotSupportedException.
 */
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    internal sealed class LocalSharedPracticeSessionsDataProvider : LocalDataProviderBase<SharedPracticeSession>, ISharedPracticeSessionDataProvider
    {
        internal LocalSharedPracticeSessionsDataProvider(IPermanentStore<SharedPracticeSession> store, IChangesStore<SharedPracticeSession> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        /// <summary>
        /// The local view of this provider is the provider itself.
        /// </summary>
        ISharedPracticeSessionDataProvider ISharedPracticeSessionDataProvider.Local => this;

        public Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<string> sharedSessionIds, bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // An empty id set returns an empty result without querying the store.
            if (sharedSessionIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<SharedPracticeSession>());
            }

            return _store.QueryAsync(t => sharedSessionIds.Contains(t.Id), cancellation);
        }

        /// <summary>
        /// Removes by the underlying PracticeSessionId, not by the share's own Id, so any share of
        /// that session by the team matches. The removal runs on the thread pool.
        /// </summary>
        public Task DeleteSharedByMyTeam(string myTeamId, string sharedSessionId) => Task.Run(() => _store.Remove(g => g.SharedBy.Id == myTeamId && g.PracticeSessionId == sharedSessionId));

        /// <summary>
        /// Offline listing of the stored practice sessions that the team shared, optionally
        /// narrowed to the given share ids.
        /// </summary>
        public async Task<IEnumerable<SharedPracticeSession>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedSessionIds = null, CancellationToken cancellation = default)
        {
            // Only the SharedBy filter goes to the store, and the sport and id filters run in
            // memory on its results. A session with no Sport gives a null id, which matches only a
            // null sportId.
            var shared = await _store.QueryAsync(s => s.SharedBy.Id == myTeamId, cancellation);
            // sharedSessionIds is matched against the share's own Id, not against
            // PracticeSessionId.
            return shared.Where(s => s.Sport?.Id == sportId && (sharedSessionIds == null || sharedSessionIds.Contains(s.Id))).ToArray();
        }

        /// <summary>
        /// Offline listing of the stored practice sessions shared to the team; each given criterion
        /// narrows the result, a null one is ignored.
        /// </summary>
        public async Task<IEnumerable<SharedPracticeSession>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null, IEnumerable<string> teamIds = null, string playerId = null, CancellationToken cancellation = default)
        {
            // Every stored shared session is fetched, since all the criteria are checked in memory
            // below.
            var shared = await _store.QueryAsync(cancellation: cancellation);
            // A session with null SharedToTeamIds is left out. A set league or season drops
            // sessions missing it. A session with no HomeTeam still matches teamIds through its
            // AwayTeam. A set playerId keeps only sessions whose non-null Players list holds that
            // id.
            return shared.Where(s => s.Sport?.Id == sportId
                                     && s.SharedToTeamIds != null && s.SharedToTeamIds.Contains(myTeamId)
                                     && (leagueId == null || s.League?.Id == leagueId)
                                     && (seasonId == null || s.Season?.Id == seasonId)
                                     && (teamIds == null || teamIds.Contains(s.HomeTeam?.Id) || teamIds.Contains(s.AwayTeam?.Id))
                                     && (playerId == null || (s.Players != null && s.Players.Any(p => p.Id == playerId))))
                         .ToArray();
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public Task Copy(string sharedSessionId) => throw new NotSupportedException();

        /// <summary>
        /// Always throws NotSupportedException and returns no request id.
        /// </summary>
        public Task<string> CopyPracticeSessions(IEnumerable<string> sharedSessionIds, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }
    }
}
