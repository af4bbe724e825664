/*
 * Reads sport leagues from the web client, and inserting a league always throws
 * InvalidOperationException. GetBySport and GetScopedBySport fetch every page through the client's
 * GetAll helper, which hands each page request the current o.Skip offset.
 */
using Pelberia.Client;
using LanvaLix.Sport;
namespace Pelberia.Baseball.Data.Provider.Web;

sealed internal class WebLeaguesDataProvider : WebDataProviderBase, ILeagueDataProvider
{
    internal WebLeaguesDataProvider(Pelberia.Client.ISynergyClient webClient) : base(webClient)
    {
    }

    public async Task<IEnumerable<League>> GetBySport(string sportId, bool syncToOffline = false, CancellationToken cancellation = default)
    {

        var result = await _webClient.GetAll((o) => _webClient.Sport.Leagues.GetBySport(sportId, o.Skip, null, cancellation), null, null, cancellation);

        // A league is kept only if its id is non-empty and its first character is a letter or
        // digit; for example, an id starting with '-' is dropped.
        return result.Where(l => !string.IsNullOrEmpty(l.Id) && char.IsLetterOrDigit(l.Id[0]));

    }
    public Task<IEnumerable<League>> GetScopedBySport(string sportId, CancellationToken cancellation = default)
    {
        return _webClient.GetAll((o) => _webClient.Sport.Leagues.GetBySportUserScoped(sportId, o.Skip, cancellationToken: cancellation));
    }

    public async Task<LanvaLix.Sport.League> GetById(string leagueId, CancellationToken cancellation = default)
    {
        var response = await _webClient.Sport.Leagues.Get(leagueId, cancellation);

        return response.Result;
    }

    Task ILeagueDataProvider.Insert(League league) => throw new InvalidOperationException();
}
