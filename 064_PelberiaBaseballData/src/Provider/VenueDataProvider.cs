/*
 * Reads and writes venues through a base class that holds a web and a local provider. Reads by
 * sport can refresh a permanent offline store, while reads by id pass no refresh step. Inserts and
 * updates call only the web provider through ExecuteOnlineOnly, and this class records no local
 * change for them.
 */
using JetBrains.Annotations;
using Pelberia.Data.OfflineSupport;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

internal sealed class VenueDataProvider : OfflineSupportDataProviderBase<IVenueDataProvider>,
    IVenueDataProvider
{
    private readonly IPermanentStore<Venue> _store;

    internal VenueDataProvider(
        IOfflineSupportDataProviderContext context,
        IVenueDataProvider webProvider,
        IVenueDataProvider localProvider,
        [NotNull] IPermanentStore<Venue> store)
        : base(context, webProvider, localProvider)
    {
        _store = store;
    }

    public Task<IEnumerable<Venue>> GetBySport(
        string sportId, bool syncToOffline = false, CancellationToken cancellation = default)
    {

        return Query(
            p => p.GetBySport(sportId, syncToOffline, cancellation),
            () => true,
            webStadiums => _store.RefreshAsyncIf(syncToOffline, webStadiums),
            cancellation,
            nameof(GetBySport));
    }

    public Task<IEnumerable<Venue>> GetById(
        IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        return Query(
            p => p.GetById(ids, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetById));
    }

    public Task Insert(
        IEnumerable<Venue> venues)
    {
        // Only Web.Insert is called; no local provider or store is involved.
        return ExecuteOnlineOnly(() => Web.Insert(venues), nameof(Insert));
    }

    public Task Update(
        IEnumerable<Venue> venues)
    {
        return ExecuteOnlineOnly(() => Web.Update(venues), nameof(Update));
    }
}
