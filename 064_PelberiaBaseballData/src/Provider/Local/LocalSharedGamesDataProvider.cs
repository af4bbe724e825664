/*
 * Serves shared games from the permanent store inherited from LocalDataProviderBase. Lookups by id
 * go straight to the store. The by-team and to-team listings query the store first and then filter
 * the results in memory. Deletion removes the games a team shared for a given game id. All three
 * copy operations throw NotSupportedException.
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
    internal sealed class LocalSharedGamesDataProvider : LocalDataProviderBase<SharedGame>, ISharedGameDataProvider
    {
        internal LocalSharedGamesDataProvider(IPermanentStore<SharedGame> store, IChangesStore<SharedGame> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        /// <summary>
        /// The local view of this provider is the provider itself.
        /// </summary>
        ISharedGameDataProvider ISharedGameDataProvider.Local => this;

        public Task<IEnumerable<SharedGame>> GetById(IEnumerable<string> sharedGameIds, bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // A null or empty id set returns an empty result without querying the store. The null
            // check comes first, so IsEmpty is never given null.
            if (sharedGameIds == null || sharedGameIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<SharedGame>());
            }
            return _store.QueryAsync(t => sharedGameIds.Contains(t.Id), cancellation);
        }

        /// <summary>
        /// Removes by the underlying GameId, not by the share's own Id, so any share of that game
        /// by the team matches. The removal runs on the thread pool.
        /// </summary>
        public Task DeleteSharedByMyTeam(string myTeamId, string sharedGameId) => Task.Run(() => _store.Remove(g => g.SharedBy.Id == myTeamId && g.GameId == sharedGameId));

        /// <summary>
        /// Offline listing of the stored games that the team shared, optionally narrowed to the
        /// given share ids.
        /// </summary>
        public async Task<IEnumerable<SharedGame>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedGameIds = null, CancellationToken cancellation = default)
        {
            // Only the SharedBy filter goes to the store, and the sport and id filters run in
            // memory on its results. A game with no Sport gives a null id, which matches only a
            // null sportId.
            var shared = await _store.QueryAsync(g => g.SharedBy.Id == myTeamId, cancellation);
            // sharedGameIds is matched against the share's own Id, not against GameId.
            return shared.Where(g => g.Sport?.Id == sportId && (sharedGameIds == null || sharedGameIds.Contains(g.Id))).ToArray();
        }

        /// <summary>
        /// Offline listing of the stored games shared to the team; each given criterion narrows the
        /// result, a null one is ignored.
        /// </summary>
        public async Task<IEnumerable<SharedGame>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null, IEnumerable<string> teamIds = null, string competitionId = null, CancellationToken cancellation = default)
        {
            // Every stored shared game is fetched, since all the criteria are checked in memory
            // below.
            var shared = await _store.QueryAsync(cancellation: cancellation);
            // A game with null SharedToTeamIds is left out. When a criterion is set,
            // null-conditional access makes a game missing that league, season or competition fall
            // out. A game with no HomeTeam still matches teamIds when its AwayTeam id is listed.
            return shared.Where(g => g.Sport?.Id == sportId
                                     && g.SharedToTeamIds != null && g.SharedToTeamIds.Contains(myTeamId)
                                     && (leagueId == null || g.League?.Id == leagueId)
                                     && (seasonId == null || g.Season?.Id == seasonId)
                                     && (teamIds == null || teamIds.Contains(g.HomeTeam?.Id) || teamIds.Contains(g.AwayTeam?.Id))
                                     && (competitionId == null || g.Competition?.Id == competitionId))
                         .ToArray();
        }

        public Task Copy(string sharedId) => throw new NotSupportedException();

        public Task<string> CopyGames(IEnumerable<string> sharedGameIds, CancellationToken cancellation = default) => throw new NotSupportedException();

        public Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellation = default) => throw new NotSupportedException();
    }
}
