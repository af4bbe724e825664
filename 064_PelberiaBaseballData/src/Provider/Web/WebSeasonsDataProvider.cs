/*
 * Reads seasons through the web client's sport endpoints. Each read hands GetAll a callback that
 * issues one page request from the Skip and Take it is given.
 */
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSeasonsDataProvider : WebDataProviderBase, ISeasonDataProvider
{
	internal WebSeasonsDataProvider(ISynergyClient webClient)
		: base(webClient) { }

	/// <summary>
	/// An empty id list returns a finished empty result without a web call. Otherwise each page
	/// request sends the full id list with that page's Skip and Take.
	/// </summary>
	public Task<IEnumerable<Season>> GetById(IEnumerable<string> seasonIds, CancellationToken cancellation = default)
		=> seasonIds.IsEmpty()
			? Task.FromResult(Enumerable.Empty<Season>())
			: _webClient.GetAll<Season>(async o => await _webClient.Sport.Seasons.Get(seasonIds, o.Skip, o.Take, cancellation));

	public Task<IEnumerable<Season>> GetScopedByLeague(string leagueId, CancellationToken cancellation = default)
		=> _webClient.GetAll<Season>(async o => await _webClient.Sport.Seasons.GetByLeagueUserScoped(leagueId, o.Skip, cancellationToken: cancellation));

	public Task<IEnumerable<Season>> GetByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
		=> leagueIds.IsEmpty() 
			? Task.FromResult(Enumerable.Empty<Season>())
			: _webClient.GetAll<Season>(async o => await _webClient.Sport.Seasons.GetByLeagues(leagueIds, o.Skip, cancellationToken: cancellation));

	/// <summary>
	/// Inserting through this provider always throws InvalidOperationException.
	/// </summary>
	Task ISeasonDataProvider.Insert(Season season) => throw new InvalidOperationException();
}
