using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebVenueDataProvider : WebDataProviderBase<Venue>, IVenueDataProvider
{
    internal WebVenueDataProvider(ISynergyClient webClient, IdFactory idFactory) : base(webClient, idFactory)
    {
    }

    /// <summary>
    /// Pages are requested one after another: the next offset is the previous Skip + Take, and the
    /// loop stops once it reaches TotalCount.
    /// </summary>
    public override async Task<IEnumerable<Venue>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        PagedResponse<Venue> current = null;

        do
        {
            current = current == null
                ? await _webClient.Sport.Venues.Get(ids)
                : await _webClient.Sport.Venues.Get(ids, current.Skip + current.Take);
        } while (current.Skip + current.Take < current.TotalCount);

        return null;
    }

    /// <summary>
    /// Reads every page of venues for the sport, passing the cancellation token to both the paging
    /// helper and each request; syncToOffline is not used.
    /// </summary>
    public Task<IEnumerable<Venue>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default) => _webClient.GetAll<Venue>(o => _webClient.Sport.Venues.GetBySport(sportId, o.Skip, null, cancellation), null, null, cancellation);

    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Venue> entities) => _webClient.Sport.Venues.Create(entities);

    protected override Task<Response> UpdateCore(IEnumerable<Venue> venues) => _webClient.Sport.Venues.Update(venues);
}
