/*
 * Serves conferences and divisions by league through an offline-aware base class that holds a web
 * and a local ISportDataProvider. Each query hands the returned list, together with the
 * syncToOffline flag, to RefreshAsyncIf on a permanent store for that entity type.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider
{
    internal sealed class SportDataProvider : OfflineSupportDataProviderBase<ISportDataProvider>, ISportDataProvider
    {
        private readonly IPermanentStore<Conference> _conferencesStore;
        private readonly IPermanentStore<Division> _divisionsStore;

        /// <summary>
        /// The two stores are created here from the factory, one per entity type, instead of being
        /// passed in.
        /// </summary>
        internal SportDataProvider(IOfflineSupportDataProviderContext context, ISportDataProvider web, ISportDataProvider local, IPermanentStoreFactory permanentStoreFactory)
            : base(context, web, local)
        {
            _conferencesStore = permanentStoreFactory.Create<Conference>();
            _divisionsStore = permanentStoreFactory.Create<Division>();
        }

        /// <summary>
        /// Both reads pass () =&gt; true as the second Query argument, and syncToOffline goes to
        /// the provider call as well as to the store refresh.
        /// </summary>
        public Task<IEnumerable<Conference>> GetConferencesByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetConferencesByLeagues(leagueIds, syncToOffline, cancellation),
                () => true,
                webConferences => _conferencesStore.RefreshAsyncIf(syncToOffline, webConferences), cancellation);

        public Task<IEnumerable<Division>> GetDivisionsByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
            => Query(
                provider => provider.GetDivisionsByLeagues(leagueIds, syncToOffline, cancellation),
                () => true,
                webDivisions => _divisionsStore.RefreshAsyncIf(syncToOffline, webDivisions), cancellation);
    }
}
