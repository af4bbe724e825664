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
    /// Local-store access to games shared by other teams; copying needs the server and throws.
    /// </summary>
    internal sealed class LocalSharedGamesDataProvider : LocalDataProviderBase<SharedGame>, ISharedGameDataProvider
    {
        internal LocalSharedGamesDataProvider(IPermanentStore<SharedGame> store, IChangesStore<SharedGame> changeStore, IdFactory idFactory)
            : base(store, changeStore, idFactory)
        {
        }

        ISharedGameDataProvider ISharedGameDataProvider.Local => this;

        public Task<IEnumerable<SharedGame>> GetById(IEnumerable<string> sharedGameIds, bool syncToOffline = false, CancellationToken cancellation = default)
        {
            // A null or empty id list returns an empty result without querying; unlike the other
            // providers, this one also accepts null.
            if (sharedGameIds == null || sharedGameIds.IsEmpty())
            {
                return Task.FromResult(Enumerable.Empty<SharedGame>());
            }
            return _store.QueryAsync(t => sharedGameIds.Contains(t.Id), cancellation);
        }

        /// <summary>
        /// Removes only the share made by the given team for the given game, leaving shares of the
        /// same game by other teams in place.
        /// </summary>
        public Task DeleteSharedByMyTeam(string myTeamId, string sharedGameId) => Task.Run(() => _store.Remove(g => g.SharedBy.Id == myTeamId && g.GameId == sharedGameId));

        public Task Copy(string sharedId) => throw new NotSupportedException();

        public Task<string> CopyGames(IEnumerable<string> sharedGameIds, CancellationToken cancellation = default) => throw new NotSupportedException();

        public Task<CopySharedGamesRequestEntity> GetCopySharedGamesRequest(string requestId, CancellationToken cancellation = default) => throw new NotSupportedException();
    }
}
