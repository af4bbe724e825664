/*
 * Reads divisions from the sport service over HTTP as a ReadWriteCommands of Division, whose
 * collection path is the sport base address plus "/divisions". The constructor hands the client
 * and URI builder to the base class and also keeps its own references to them, along with the
 * settings. Every query here builds its URI under the sport base address. Single-parent lookups
 * send a GET with paging in the URI. League-list lookups POST the IDs with paging in the request
 * body.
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
	public class DivisionsCommands : ReadWriteCommands<Division>, IDivisionsCommands
	{
		/// <summary>
		/// The base class receives the same client and builder. The settings are held only here and
		/// supply the base address for every route.
		/// </summary>
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public DivisionsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// Sends a GET to sports/{sportId}/divisions, with skip and take passed to the builder
		/// beside the path segments.
		/// </summary>
		public async Task<PagedResponse<Division>> GetBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await webApiClient.Get<PagedResponse<Division>>(uriBuilder.Create(settings.SportBaseAddress, new[] { "sports", sportId, "divisions" }, skip, take), cancellationToken);
		}

		protected override string UrlPath => settings.SportBaseAddress + "/divisions";

		public async Task<PagedResponse<Division>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await webApiClient.Get<PagedResponse<Division>>(uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", leagueId, "divisions" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// The leagues/divisions route takes its IDs and paging in a POSTed GetByLeaguesRequest
		/// body, so this URI carries no query parameters.
		/// </summary>
		public async Task<PagedResponse<Division>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Division>>(
				uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", "divisions" }), 
				new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take } , cancellationToken);
		}

		/// <summary>
		/// Uses the same verb and body shape as GetByLeagues; only the last segment differs,
		/// leagues/publicdivisions.
		/// </summary>
		public async Task<PagedResponse<Division>> GetPublicByLeagueList(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await webApiClient.Post<GetByLeaguesRequest, PagedResponse<Division>>(
				uriBuilder.Create(settings.SportBaseAddress, new[] { "leagues", "publicdivisions" }),
				new GetByLeaguesRequest { LeagueIds = leagueIds, Skip = skip, Take = take }, cancellationToken);
		}
	}
}
