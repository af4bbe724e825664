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
    /// Pages are requested one after another: the next offset is the number of records read so far, and the
    /// loop stops once it reaches TotalRecords (or a page comes back empty).
    /// </summary>
    public override async Task<IEnumerable<Venue>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        PagedResponse<Venue> current = null;
        // Offset of the next page: the number of records read so far.
        var read = 0;

        do
        {
            current = current == null
                ? await _webClient.Sport.Venues.Get(ids)
                : await _webClient.Sport.Venues.Get(ids, read);
            read += current.Result?.Count ?? 0;
        } while (current.Result?.Count > 0 && read < current.TotalRecords);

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
