/*
 * Reads conferences and divisions for a set of leagues through the web client's sport endpoints.
 */
using System.Collections.Concurrent;

using Pelberia.Client;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebSportDataProvider : WebDataProviderBase, ISportDataProvider
{
	internal WebSportDataProvider(ISynergyClient webClient) :
		base(webClient) { }

	/// <summary>
	/// Both methods return a finished empty result for an empty league list. Otherwise GetAll's
	/// callback sends all league ids with the page's Skip, leaving Take unset, and the token goes
	/// to both GetAll and the request.
	/// </summary>
	public Task<IEnumerable<Conference>> GetConferencesByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
		=> leagueIds.IsEmpty()
			? Task.FromResult(Enumerable.Empty<Conference>())
			: _webClient.GetAll<Conference>(async o => await _webClient.Sport.Conferences.GetByLeagues(leagueIds, o.Skip, cancellationToken: cancellation), cancellation: cancellation);

	public Task<IEnumerable<Division>> GetDivisionsByLeagues(IEnumerable<string> leagueIds, bool syncToOffline, CancellationToken cancellation = default)
		=> leagueIds.IsEmpty()
			? Task.FromResult(Enumerable.Empty<Division>())
			: _webClient.GetAll<Division>(async o => await _webClient.Sport.Divisions.GetByLeagues(leagueIds, o.Skip, cancellationToken: cancellation), cancellation: cancellation);
}
