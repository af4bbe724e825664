/*
 * Reads competitions from the sport service, by one sport, by one league or by a set of leagues.
 * Every call goes through the injected web API client, with URIs built from the sport base address
 * in settings. The single-id routes are gets that pass skip and take to the URI builder for
 * paging. The multi-league lookups are posts whose GetByLeaguesRequest body carries the ids and
 * the paging. UrlPath overrides the base class's route for its own read and write calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;
using LanvaLix.Sport.Request;

namespace Pelberia.Client.Web.Sport
{
	/// <summary>
	/// Competitions of the sport service, by the same routes as divisions.
	/// </summary>
	public class CompetitionsCommands : ReadWriteCommands<Competition>, ICompetitionsCommands
	{
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		/// <summary>
		/// The same client and builder instances are also handed to the base constructor.
		/// </summary>
		public CompetitionsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		protected override string UrlPath => settings.SportBaseAddress + "/competitions";

		public Task<PagedResponse<Competition>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			// Builds the segments sports/{sportId}/competitions under the sport base address;
			// sportId is not checked here.
			return webApiClient.Get<PagedResponse<Competition>>(uriBuilder.Create(settings.SportBaseAddress, new[] { "sports", sportId, "competitions" }, skip, take), cancellationToken);
		}

		public Task<PagedResponse<Competition>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			return webApiClient.Get<PagedResponse<Competition>>(uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", leagueId, "competitions" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// Posts rather than gets, so the league ids ride in the body instead of the URI, and the
		/// paging goes in the body too.
		/// </summary>
		public Task<PagedResponse<Competition>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			return webApiClient.Post<GetByLeaguesRequest, PagedResponse<Competition>>(
				uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", "competitions" }),
				new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take }, cancellationToken);
		}

		/// <summary>
		/// Sends the same body as GetByLeagues to the leagues/publiccompetitions route; it takes
		/// several league ids despite the singular name.
		/// </summary>
		public Task<PagedResponse<Competition>> GetPublicByLeague(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			return webApiClient.Post<GetByLeaguesRequest, PagedResponse<Competition>>(
				uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", "publiccompetitions" }),
				new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take }, cancellationToken);
		}

		/// <summary>
		/// The array overload forwards unchanged to GetByLeagues, so both share one route and one
		/// body shape.
		/// </summary>
		public Task<PagedResponse<Competition>> GetByLeagueList(string[] leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
		{
			return GetByLeagues(leagueIds, skip, take, cancellationToken);
		}
	}
}
