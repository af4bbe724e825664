/*
 * Reads referees from the permanent store inherited from LocalDataProviderBase, either by a set of
 * ids or by the id of their sport.
 */
using Pelberia.Data;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Local
{
    internal sealed class LocalRefereeDataProvider : LocalDataProviderBase<Referee>, IRefereeDataProvider
    {
        internal LocalRefereeDataProvider(IPermanentStore<Referee> store, IChangesStore<Referee> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        public Task<IEnumerable<Referee>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            // An empty id set returns an empty result without querying the store.
            if (ids.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<Referee>());
            }
            return _store.QueryAsync(r => ids.Contains(r.Id), cancellation);
        }

        /// <summary>
        /// Matches only referees whose Sport.Id equals sportId.
        /// </summary>
        public Task<IEnumerable<Referee>> GetBySport(string sportId, bool syncToOffline, CancellationToken cancellation = default) => _store.QueryAsync(r => r.Sport.Id == sportId, cancellation);
    }
}
