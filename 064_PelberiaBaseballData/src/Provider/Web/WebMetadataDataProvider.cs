/*
 * Serves metadata from the web client: countries are read page by page through GetAll, with each
 * page request given the current skip offset, and a sport's camera angles come from a single
 * Baseball.Angles.GetList call.
 */
using Pelberia.Client;
using LanvaLix.Config;
namespace Pelberia.Baseball.Data.Provider.Web;

sealed internal class WebMetadataDataProvider : WebDataProviderBase, IMetadataDataProvider
{
    internal WebMetadataDataProvider(Pelberia.Client.ISynergyClient webClient) : base(webClient)
    {
    }

    public Task<IEnumerable<LanvaLix.Config.Country>> GetCountries(CancellationToken cancellation = default)
    {
        return _webClient.GetAll(o => _webClient.Config.Countries.Get(o.Skip, cancellationToken: cancellation), null, null, cancellation);
    }

    public async Task<IEnumerable<LanvaLix.Assets.Angle>> GetAngles(string sportId, bool syncToOffline, CancellationToken cancellation = default)
    {
        return await _webClient.Baseball.Angles.GetList(sportId, null, null, cancellation);
       
    }

}
