/*
 * Reads seasons by season ids or by league ids from a permanent store the provider holds itself,
 * and writes single seasons into that store. Unlike the providers built on LocalDataProviderBase,
 * it takes no change store or id factory.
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
    internal sealed class LocalSeasonsDataProvider : ILocalDataProvider, ISeasonDataProvider
    {
        private readonly IPermanentStore<Season> _store;

        internal LocalSeasonsDataProvider(IPermanentStore<Season> store) => _store = store;

        public Task<IEnumerable<Season>> GetById(IEnumerable<string> seasonIds, CancellationToken cancellation = default)
        {
            // An empty id set returns an empty result without querying the store.
            if (seasonIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<Season>());
            }

            return _store.QueryAsync(s => seasonIds.Contains(s.Id), cancellation);
        }

        /// <summary>
        /// Always returns an empty result without querying the store.
        /// </summary>
        public Task<IEnumerable<Season>> GetScopedByLeague(string leagueId, CancellationToken cancellation = default) => Task.FromResult(Enumerable.Empty<Season>());

        public Task<IEnumerable<Season>> GetByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
        {
            if (leagueIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<Season>());
            }

            // Matches seasons whose League.Id is one of the given league ids.
            return _store.QueryAsync(s => leagueIds.Contains(s.League.Id), cancellation);
        }

        public Task Insert(Season season)
        {
            // Insert stores the season through Refresh and returns a task that is already
            // complete.
            _store.Refresh(season);
            return Task.CompletedTask;
        }
    }
}
