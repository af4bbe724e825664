/*
 * Client for games on the sport service, extending ReadWriteCommands of Game with team, status,
 * linked-game, search, report and bulk-restore queries. Routes start either from the sport base
 * address or from UrlPath, which already ends in "/games". Team lookups share BuildGetByTeamUri,
 * and searches share RequestSearch. Both helpers turn optional filters into query pairs and append
 * paging last. Most calls are a single GET; the multi-status lookup and the report POST a body,
 * and Restore sends a PUT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
	public class GamesCommands : ReadWriteCommands<Game>, IGamesCommands
	{
		/// <summary>
		/// The same client and builder are also passed to the base class; these copies are the ones
		/// this class's own methods call.
		/// </summary>
		private readonly IWebApiClient webApiClient;
		private readonly IWebClientSettings settings;
		private readonly IUriBuilder uriBuilder;

		public GamesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.webApiClient = webApiClient;
			this.settings = settings;
			this.uriBuilder = uriBuilder;
		}
		protected override string UrlPath => settings.SportBaseAddress + "/games";

		/// <summary>
		/// Sends a GET to teams/{teamId}/games; BuildGetByTeamUri turns the filters into query
		/// parameters.
		/// </summary>
		public async Task<PagedResponse<Game>> GetByTeam(string teamId, string seasonId, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			var baseUri = uriBuilder.Create(settings.SportBaseAddress, new[] { "teams", teamId, "games" });

			return await webApiClient.Get<PagedResponse<Game>>(BuildGetByTeamUri(baseUri, teamId, seasonId, competitionId, start, end, finalGames, skip, take), cancellationToken);
		}

		/// <summary>
		/// Identical to GetByTeam except for the final segment, publicgames.
		/// </summary>
		public async Task<PagedResponse<Game>> GetPublicByTeam(string teamId, string seasonId, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			var baseUri = uriBuilder.Create(settings.SportBaseAddress, new[] { "teams", teamId, "publicgames" });

			return await webApiClient.Get<PagedResponse<Game>>(BuildGetByTeamUri(baseUri, teamId, seasonId, competitionId, start, end, finalGames, skip, take), cancellationToken);
		}

		/// <summary>
		/// The status enum goes into the path as its integer value, so a status with underlying
		/// value 2 yields games/status/2/currentuserteam.
		/// </summary>
		public Task<PagedResponse<Game>> GetByCurrentUserTeamAndStatus(GameStatus gameStatus, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			var uri = this.uriBuilder.Create(this.settings.SportBaseAddress, new[] { "games", "status", ((int)gameStatus).ToString(), "currentuserteam" }, skip, take);
			return this.webApiClient.Get<PagedResponse<Game>>(uri, cancellationToken);
		}

		/// <summary>
		/// The statuses travel as the POSTed body, not in the path. The target is
		/// status/multiple/currentuserteam under UrlPath, whose "/games" suffix gives the same
		/// prefix as the single-status route.
		/// </summary>
		public Task<PagedResponse<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			var uri = this.uriBuilder.Create(UrlPath, new[] { "status", "multiple", "currentuserteam" }, skip, take);
			return this.webApiClient.Post<IEnumerable<GameStatus>, PagedResponse<Game>>(uri, gameStatuses, cancellationToken);
		}

		public async Task<PagedResponse<Game>> GetByLinkedGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await webApiClient.Get<PagedResponse<Game>>(uriBuilder.Create(settings.SportBaseAddress, new[] { "games", gameId, "linked" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// The unsigned ID is written in decimal, so 42 gives games/iid/42.
		/// </summary>
		public Task<Response<Game>> GetByIid(uint iid, CancellationToken cancellationToken = new CancellationToken())
		{
			return webApiClient.Get<Response<Game>>(uriBuilder.Create(UrlPath, new[] { "iid", iid.ToString() }), cancellationToken);
		}

		public Task<Response<Game>> GetPublic(string id, CancellationToken cancellationToken = new CancellationToken())
		{
			return webApiClient.Get<Response<Game>>(uriBuilder.Create(UrlPath, new[] { "public", id }), cancellationToken);
		}

		/// <summary>
		/// Search and PublicSearch differ only in the action segment handed to RequestSearch.
		/// </summary>
		public async Task<PagedResponse<Game>> Search(SearchGamesParams searchGamesParams, int? skip, int? take, CancellationToken cancellationToken = new CancellationToken())
		{
			return await RequestSearch(searchGamesParams, "search", skip, take, cancellationToken);
		}

		public async Task<PagedResponse<Game>> PublicSearch(SearchGamesParams searchGamesParams, int? skip, int? take, CancellationToken cancellationToken = new CancellationToken())
		{
			return await RequestSearch(searchGamesParams, "publicsearch", skip, take, cancellationToken);
		}

		/// <summary>
		/// skip and take are required here. The expression string is POSTed as the body to
		/// games/render.
		/// </summary>
		public Task<PagedResponse<Game>> GenerateReport(string expression, int skip, int take, CancellationToken cancellationToken = new CancellationToken())
		{
			var url = this.uriBuilder.Create(UrlPath, new[] { "render" }, skip, take);
			return this.webApiClient.Post<string, PagedResponse<Game>>(url, expression, cancellationToken);
		}

		/// <summary>
		/// PUTs the whole ID collection as the body to games/restore/bulk and returns no value to
		/// the caller.
		/// </summary>
		public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = new CancellationToken())
		{
			await webApiClient.Put(uriBuilder.Create(UrlPath, new[] { "restore", "bulk" }), ids, cancellationToken);
		}

		/// <summary>
		/// Builds the query for both team lookups. seasonId is always added, even when null or
		/// empty. competitionId is added only when non-empty, and the dates and finalGames only
		/// when set. Keys come from nameof, so renaming a parameter changes the name sent to the
		/// server.
		/// </summary>
		private Uri BuildGetByTeamUri(Uri baseUri, string teamId, string seasonId, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, int? skip = null, int? take = null)
		{
			List<KeyValuePair<string, string>> queryParams = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(nameof(seasonId), seasonId)
			};
			if (!string.IsNullOrEmpty(competitionId))
			{
				queryParams.Add(new KeyValuePair<string, string>(nameof(competitionId), competitionId));
			}
			if (start.HasValue)
			{
				queryParams.Add(new KeyValuePair<string, string>(nameof(start), uriBuilder.FormatDateAsQueryParameter(start.Value)));
			}
			if (end.HasValue)
			{
				queryParams.Add(new KeyValuePair<string, string>(nameof(end), uriBuilder.FormatDateAsQueryParameter(end.Value)));
			}
			if (finalGames.HasValue)
			{
				// bool.ToString gives "True" or "False", so the value is lowercased to "true" or
				// "false".
				queryParams.Add(new KeyValuePair<string, string>(nameof(finalGames), finalGames.ToString().ToLower()));
			}

			// Query pairs are added first and paging after them, so paging follows the filters in
			// the final URI.
			var urlWithQuery = uriBuilder.AppendQueryParameters(baseUri, queryParams.ToArray());
			return uriBuilder.AppendPagingParameters(urlWithQuery, skip, take);
		}

		/// <summary>
		/// Reads searchGamesParams without a null check, so a null argument throws
		/// NullReferenceException at the SportId access.
		/// </summary>
		private async Task<PagedResponse<Game>> RequestSearch(SearchGamesParams searchGamesParams, string routeToAction, int? skip, int? take, CancellationToken cancellationToken = new CancellationToken())
		{
			List<KeyValuePair<string, string>> queryParams = new List<KeyValuePair<string, string>>();
			if (!string.IsNullOrEmpty(searchGamesParams.SportId))
			{
				queryParams.Add(new KeyValuePair<string, string>("sportId", searchGamesParams.SportId));
			}

			// Each ID list is handed to FillPairs with its query key, in this fixed order.
			FillPairs(queryParams, "leagueIds", searchGamesParams.LeagueIds);
			FillPairs(queryParams, "seasonIds", searchGamesParams.SeasonIds);
			FillPairs(queryParams, "divisionIds", searchGamesParams.DivisionIds);
			FillPairs(queryParams, "conferenceIds", searchGamesParams.ConferenceIds);
			FillPairs(queryParams, "teamIds", searchGamesParams.TeamIds);
			FillPairs(queryParams, "team2Ids", searchGamesParams.Team2Ids);
			if (searchGamesParams.BeginDate.HasValue)
			{
				queryParams.Add(new KeyValuePair<string, string>("beginDate", 
					uriBuilder.FormatDateAsQueryParameter(searchGamesParams.BeginDate.Value)));
			}
			if (searchGamesParams.EndDate.HasValue)
			{
				queryParams.Add(new KeyValuePair<string, string>("endDate",
					uriBuilder.FormatDateAsQueryParameter(searchGamesParams.EndDate.Value)));
			}
			if (!string.IsNullOrEmpty(searchGamesParams.Sort))
			{
				queryParams.Add(new KeyValuePair<string, string>("sort", searchGamesParams.Sort));
			}
			// type is added unconditionally, unlike the other filters.
			queryParams.Add(new KeyValuePair<string, string>("type", searchGamesParams.Type.ToString()));

			// routeToAction is the last path segment, either search or publicsearch.
			var url = uriBuilder.Create(UrlPath, new[] {routeToAction});
			if (queryParams.Count > 0)
			{
				url = uriBuilder.AppendQueryParameters(url,
					queryParams.ToArray());
			}

			url = uriBuilder.AppendPagingParameters(url, skip, take);

			return await webApiClient.Get<PagedResponse<Game>>(url, cancellationToken);
		}
	}
}
