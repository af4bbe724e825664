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
    /// <summary>
    /// Local-store access to practice sessions shared by other teams; copying needs the server and
    /// throws.
    /// </summary>
    internal sealed class LocalSharedPracticeSessionsDataProvider : LocalDataProviderBase<SharedPracticeSession>, ISharedPracticeSessionDataProvider
    {
        internal LocalSharedPracticeSessionsDataProvider(IPermanentStore<SharedPracticeSession> store, IChangesStore<SharedPracticeSession> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        ISharedPracticeSessionDataProvider ISharedPracticeSessionDataProvider.Local => this;

        public Task<IEnumerable<SharedPracticeSession>> GetById(IEnumerable<string> sharedSessionIds, bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // An empty id list returns an empty result without querying.
            if (sharedSessionIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<SharedPracticeSession>());
            }

            return _store.QueryAsync(t => sharedSessionIds.Contains(t.Id), cancellation);
        }

        /// <summary>
        /// Removes only the share made by the given team for the given session, matched on the
        /// session id and not on the share's own id.
        /// </summary>
        public Task DeleteSharedByMyTeam(string myTeamId, string sharedSessionId) => Task.Run(() => _store.Remove(g => g.SharedBy.Id == myTeamId && g.PracticeSessionId == sharedSessionId));

        public Task Copy(string sharedSessionId) => throw new NotSupportedException();

        public Task<string> CopyPracticeSessions(IEnumerable<string> sharedSessionIds, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }

        public Task<CopySharedPracticeSessionsRequestEntity> GetCopySharedPracticeSessionsRequest(string requestId, CancellationToken cancellation = default)
        {
            throw new NotSupportedException();
        }
    }
}
