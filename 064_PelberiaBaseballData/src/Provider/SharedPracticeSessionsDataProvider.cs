/*
 * Exposes shared practice sessions through an offline-aware base class that receives a web and a
 * local ISharedPracticeSessionDataProvider. Reads call Query with a lambda that runs the same
 * method on a chosen provider and a callback that sends the returned sessions to the permanent
 * store. Writes call Execute with the provider call and a matching add, update or delete
 * registration in the change store. Copy and copy-request calls reach only the web provider.
 * Offline they complete at once with no result or with null.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Baseball;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class SharedPracticeSessionsDataProvider : OfflineSupportDataProviderBase<ISharedPracticeSessionDataProvider>, ISharedPracticeSessionDataProvider
    {
        /// <summary>
        /// Receives sessions returned by the reads through RefreshAsync, or RefreshAsyncIf for
        /// GetById.
        /// </summary>
        private readonly IPermanentStore<SharedPracticeSession> _sharedPracticeSessionsStore;
        /// <summary>
        /// Collects the add, update and delete registrations paired with each Execute call.
        /// </summary>
        private readonly IChangesStore<SharedPracticeSession> _changeStore;

        public SharedPracticeSessionsDataProvider(IOfflineSupportDataProviderContext context, ISharedPracticeSessionDataProvider webProvider, ISharedPracticeSessionDataProvider localProvider, IPermanentStore<SharedPracticeSession> sharedPracticeSessionsStore, IChangesStore<SharedPracticeSession> changesStore)
            : base(context, webProvider, localProvider) 
        {
            _sharedPracticeSessionsStore = sharedPracticeSessionsStore;
            _changeStore = changesStore;
        }

        /// <summary>
        /// The callback writes every returned session to the store, because RefreshAsync is called
        /// without checking any flag.
        /// </summary>
        public Task<IEnumerable<SharedPracticeSession>> GetSharedByMyTeam(string sportId, string myTeamId, IEnumerable<string> sharedSessionIds = null, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetSharedByMyTeam(sportId, myTeamId, sharedSessionIds, cancellation),
                () => false,
                webSharedPracticeSessions => _sharedPracticeSessionsStore.RefreshAsync(webSharedPracticeSessions), cancellation);


        /// <summary>
        /// Unlike the shared-games version, the last filter here is playerId. Each optional filter
        /// defaults to null and is forwarded unchanged to the provider.
        /// </summary>
        public Task<IEnumerable<SharedPracticeSession>> GetSharedToMe(string sportId, string myTeamId, string leagueId = null, string seasonId = null, IEnumerable<string> teamIds = null, string playerId = null, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetSharedToMe(sportId, myTeamId, leagueId, seasonId, teamIds, playerId, cancellation),
                () => false,
                webSharedPracticeSessions => _sharedPracticeSessionsStore.RefreshAsync(webSharedPracticeSessions), cancellation);

        /// <summary>
        /// The same syncToOffline value is forwarded to the provider and to RefreshAsyncIf, so the
        /// request and the store write receive one flag.
        /// </summary>
        public Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<string> sharedSessionIds, bool syncToOffline = false, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetById(sharedSessionIds, syncToOffline, cancellation),
                () => false,
                webSharedPracticeSessions => _sharedPracticeSessionsStore.RefreshAsyncIf(syncToOffline, webSharedPracticeSessions), cancellation);

        public Task Insert(IEnumerable<SharedPracticeSession> sharedPracticeSessions)
            => Execute(provider => provider.Insert(sharedPracticeSessions), () => _changeStore.RegisterAddAsync(sharedPracticeSessions));

        public Task Update(IEnumerable<SharedPracticeSession> sharedPracticeSessions)
            => Execute(provider => provider.Update(sharedPracticeSessions), () => _changeStore.RegisterUpdateAsync(sharedPracticeSessions));

        /// <summary>
        /// The SharedPracticeSession type argument is explicit because a sequence of string ids
        /// gives the generic call nothing to infer it from.
        /// </summary>
        public Task DeleteById(IEnumerable<string> sharedPracticeSessionIds)
            => Execute(provider => provider.DeleteById(sharedPracticeSessionIds), () => _changeStore.RegisterDeleteAsync<SharedPracticeSession>(sharedPracticeSessionIds));

        /// <summary>
        /// As an explicit interface member, this is callable only through an
        /// ISharedPracticeSessionDataProvider reference, and any call throws NotSupportedException.
        /// </summary>
        Task ISharedPracticeSessionDataProvider.DeleteSharedByMyTeam(string myTeamId, string sharedSessionId)
            => throw new System.NotSupportedException();

        /// <summary>
        /// Offline, this returns an already completed task and nothing is sent to the web provider.
        /// </summary>
        public Task Copy(string sharedSessionId)
            => IsOffline ? Task.CompletedTask : Web.Copy(sharedSessionId);

        /// <summary>
        /// Offline, this yields null rather than calling the web provider, so a caller that expects
        /// a request id must check for null.
        /// </summary>
        public Task<string> CopyPracticeSessions(IEnumerable<string> sharedSessionIds, CancellationToken cancellation = default)
            => IsOffline ? Task.FromResult<string>(null) : Web.CopyPracticeSessions(sharedSessionIds, cancellation);

        /// <summary>
        /// Offline, this yields a null entity.
        /// </summary>
        public Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellation = default)
            => IsOffline ? Task.FromResult<CopySharedPracticeSessionsRequestEntity>(null) : Web.GetCopySharedPracticeSessionsRequest(requestId, cancellation);
    }
}
