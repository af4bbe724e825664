using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// An offline-supporting data provider for baseball seasons.
/// </summary>
/// <param name="context">An offline-supporting data provider context</param>
/// <param name="web">A data provider for the company-hosted web service that serves seasons</param>
/// <param name="local">A data provider for the locally stored data, mostly for the search  offline mode</param>
/// <param name="store">A local permanent data store for seasons</param>
internal sealed class SeasonsDataProvider(
    IOfflineSupportDataProviderContext context,
    ISeasonDataProvider web,
    ISeasonDataProvider local,
    IPermanentStore<Season> store)
    : OfflineSupportDataProviderBase<ISeasonDataProvider>(context, web, local), ISeasonDataProvider
{
    private readonly IPermanentStore<Season> _store = store;

    public Task<IEnumerable<Season>> GetById(
        IEnumerable<string> seasonIds,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetById(seasonIds, cancellation),
            () => true,
            null,
            cancellation);

    }

    public Task<IEnumerable<Season>> GetScopedByLeague(
        string leagueId, 
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetScopedByLeague(leagueId, cancellation),
            () => true,
            null,
            cancellation);

    }

    public Task<IEnumerable<Season>> GetByLeagues(
        IEnumerable<string> leagueIds,
        bool syncToOffline,
        CancellationToken cancellation = default)
    {
        return Query(_ => _.GetByLeagues(leagueIds, syncToOffline, cancellation),
            () => true,
            webSeasons => _store.RefreshAsyncIf(syncToOffline,webSeasons),
            cancellation);

    }

    public Task Insert(Season season)
    {
        // Always writes to local storage only; nothing is sent to the web service.
        return ExecuteOfflineOnly(() => Local.Insert(season));
    }
}
