/*
 * Basketball possession commands. The inherited read/write operations use the events path under
 * the basketball base address. The methods here fetch possessions by iids, by game, by league and
 * team, or by a report playlist descriptor. Each one builds its URI with the transport URI builder
 * and returns the web API client's task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Basketball;
using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Client.Web.Basketball
{
	public class PossessionEventsCommands : ReadWriteCommands<PossessionEntity>, IPossessionEventsCommands
	{
		private readonly Transport.IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly Transport.IUriBuilder uriBuilder;

		public PossessionEventsCommands(Transport.IWebApiClient webApiClient, IWebClientSettings settings, Transport.IUriBuilder uriBuilder)
			: base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}

		/// <summary>
		/// Posts the iids list to the bare events route; GetByiidsAsync sends the same body to
		/// events then byiids.
		/// </summary>
		[Obsolete]
		public Task<List<PossessionEntity>> GetAsync(List<uint> iids, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BasketballBaseAddress, "events");

			return this.webApiClient.Post<List<uint>, List<PossessionEntity>>(requestUrl, iids, cancellationToken);
		}

		public Task<List<PossessionEntity>> GetByiidsAsync(List<uint> iids, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BasketballBaseAddress, "events", "byiids");

			return this.webApiClient.Post<List<uint>, List<PossessionEntity>>(requestUrl, iids, cancellationToken);
		}

		public Task<PagedResponse<PossessionEntity>> GetByGameAsync(string gameId, int? skip, int? take, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BasketballBaseAddress, "games", gameId, "events");

			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);

			return this.webApiClient.Get<PagedResponse<PossessionEntity>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Returns a page of possessions. The descriptor is POSTed to the events route, with skip
		/// and take added as paging parameters.
		/// </summary>
		public Task<PagedResponse<PossessionEntity>> Create(PossessionReportPlaylistDescriptor descriptor, int skip, int take, CancellationToken cancellationToken = default)
		{
			var requestUrl = this.uriBuilder.Create(this.settings.BasketballBaseAddress, "events");

			requestUrl = this.uriBuilder.AppendPagingParameters(requestUrl, skip, take);

			return this.webApiClient.Post<PossessionReportPlaylistDescriptor, PagedResponse<PossessionEntity>>(requestUrl, descriptor, cancellationToken);
		}

		/// <summary>
		/// An empty or null competitionid drops the competitions segment, giving leagues, leagueid,
		/// teams, teamid, events. Otherwise competitions and competitionid sit between the league
		/// and teams segments. seasonid, offense, skip and take are always added as query
		/// parameters, with offense as True or False. For example, skip 0 and take 50 give skip=0
		/// and take=50.
		/// </summary>
		public Task<PagedResponse<PossessionEntity>> GetAsync(string leagueid, string competitionid, string teamid, string seasonid, bool offense, int skip, int take, CancellationToken cancellationToken = default)
		{
			var url = string.IsNullOrEmpty(competitionid)
				? this.uriBuilder.Create(this.settings.BasketballBaseAddress, "leagues", leagueid, "teams", teamid, "events")
				: this.uriBuilder.Create(this.settings.BasketballBaseAddress, "leagues", leagueid, "competitions", competitionid, "teams", teamid, "events");

			var requestUrl = this.uriBuilder.AppendQueryParameters(url,
				new KeyValuePair<string, string>("seasonid", seasonid),
				new KeyValuePair<string, string>("offense", offense.ToString()),
				new KeyValuePair<string, string>("skip", skip.ToString()),
				new KeyValuePair<string, string>("take", take.ToString()));

			return this.webApiClient.Get<PagedResponse<PossessionEntity>>(requestUrl, cancellationToken);
		}

		/// <summary>
		/// Evaluated on each access from BasketballBaseAddress. The methods above build their
		/// routes from the base address directly rather than from this path.
		/// </summary>
		protected override string UrlPath => $"{this.settings.BasketballBaseAddress}/events";
	}
}
