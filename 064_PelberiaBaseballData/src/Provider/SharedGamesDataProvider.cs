/*
 * Exposes shared games through an offline-aware base class that is given both a web and a local
 * ISharedGameDataProvider. Each read passes Query a lambda that calls the same method on a chosen
 * provider, plus a callback that writes the returned games into the permanent store. Each write
 * passes Execute the provider call together with a matching registration in the change store. The
 * copy operations call only the web provider, and while offline they finish with no work done or a
 * null result.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class SharedGamesDataProvider : OfflineSupportDataProviderBase<ISharedGameDataProvider>, ISharedGameDataProvider
    {
        /// <summary>
        /// Receives the games returned by the reads, through RefreshAsync or RefreshAsyncIf.
        /// </summary>
        private readonly IPermanentStore<SharedGame> _sharedGamesStore;
        /// <summary>
        /// Records an add, update or delete alongside each write that goes through Execute.
        /// </summary>
        private readonly IChangesStore<SharedGame> _changeStore;

        public SharedGamesDataProvider(IOfflineSupportDataProviderContext context, ISharedGameDataProvider webProvider, ISharedGameDataProvider localProvider, IPermanentStore<SharedGame> sharedGamesStore, IChangesStore<SharedGame> changesStore)
            : base(context, webProvider, localProvider) 
        {
            _sharedGamesStore = sharedGamesStore;
            _changeStore = changesStore;
        }

        /// <summary>
        /// The callback hands the returned games to RefreshAsync with no flag check, so every
        /// result of this read is written to the store.
        /// </summary>
        public Task<IEnumerable<SharedGame>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedGameIds = null, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetSharedByMyTeam(sportId, myTeamId, sharedGameIds, cancellation),
                () => false,
                webSharedGames => _sharedGamesStore.RefreshAsync(webSharedGames), cancellation);


        /// <summary>
        /// Only the filters given here reach the provider call; the store callback is the same
        /// unconditional RefreshAsync used by GetSharedByMyTeam.
        /// </summary>
        public Task<IEnumerable<SharedGame>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null, IEnumerable<string> teamIds = null, string competitionId = null, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetSharedToMe(sportId, myTeamId, leagueId, seasonId, teamIds, competitionId, cancellation),
                () => false,
                webSharedGames => _sharedGamesStore.RefreshAsync(webSharedGames), cancellation);

        /// <summary>
        /// syncToOffline goes both to the provider call and to RefreshAsyncIf, so one flag reaches
        /// both the request and the store write.
        /// </summary>
        public Task<IEnumerable<SharedGame>> GetById(IEnumerable<string> sharedGameIds, bool syncToOffline = false, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetById(sharedGameIds, syncToOffline, cancellation),
                () => false,
                webSharedGames => _sharedGamesStore.RefreshAsyncIf(syncToOffline, webSharedGames), cancellation);

        public Task Insert(IEnumerable<SharedGame> sharedGames)
            => Execute(provider => provider.Insert(sharedGames), () => _changeStore.RegisterAddAsync(sharedGames));

        public Task Update(IEnumerable<SharedGame> sharedGames)
            => Execute(provider => provider.Update(sharedGames), () => _changeStore.RegisterUpdateAsync(sharedGames));

        /// <summary>
        /// The type argument is spelled out because the ids are plain strings and give the generic
        /// call no entity type to infer.
        /// </summary>
        public Task DeleteById(IEnumerable<string> sharedGameIds)
            => Execute(provider => provider.DeleteById(sharedGameIds), () => _changeStore.RegisterDeleteAsync<SharedGame>(sharedGameIds));

        /// <summary>
        /// Because this is an explicit interface member, it can be reached only through an
        /// ISharedGameDataProvider reference, and every call throws NotSupportedException.
        /// </summary>
        Task ISharedGameDataProvider.DeleteSharedByMyTeam(string myTeamId, string sharedGameId)
            => throw new System.NotSupportedException();

        public Task Copy(string sharedId)
            => IsOffline ? Task.CompletedTask : Web.Copy(sharedId);

        /// <summary>
        /// While offline this returns a completed task holding null instead of calling the web
        /// provider, so callers must handle a null result.
        /// </summary>
        public Task<string> CopyGames(IEnumerable<string> sharedGameIds, CancellationToken cancellation = default)
            => IsOffline ? Task.FromResult<string>(null) : Web.CopyGames(sharedGameIds, cancellation);

        /// <summary>
        /// This follows the same offline rule as CopyGames: offline, the lookup yields null rather
        /// than a request entity.
        /// </summary>
        public Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellation = default)
            => IsOffline ? Task.FromResult<CopySharedGamesRequestEntity>(null) : Web.GetCopySharedGamesRequest(requestId, cancellation);
    }
}
