/*
 * Client for game-player records whose player is a PlayerRef, exposing the same
 * IGamePlayersCommands operations as the generic class with fixed route names instead of names
 * derived from a type. Its own field holds only the settings; calls go through the base class's
 * WebApiClient and UriBuilder. Each method builds a URI under the sport base address and sends one
 * GET.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Sport
{
	public class GamePlayerRefCommands : ReadWriteCommands<GamePlayer<PlayerRef>>, IGamePlayersCommands<PlayerRef>
	{
		private readonly IWebClientSettings settings;

		public GamePlayerRefCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.settings = settings;
		}

		/// <summary>
		/// The collection path uses the hyphenated "gameplayers-ref", while the by-game route below
		/// uses "gameplayerrefs".
		/// </summary>
		protected override string UrlPath => settings.SportBaseAddress + "/gameplayers-ref";

		public Task<PagedResponse<GamePlayer<PlayerRef>>> GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return WebApiClient.Get<PagedResponse<GamePlayer<PlayerRef>>>(
				UriBuilder.Create(settings.SportBaseAddress, new[] { "games", gameId, "gameplayerrefs" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// The team ID is a query parameter on gameplayers-ref/search, not a path segment. As a
		/// result teamId, firstName, lastName and birthDate all travel as query pairs, with the
		/// date formatted by the builder.
		/// </summary>
		public Task<PagedResponse<Tuple<GamePlayer<PlayerRef>, Player>>> GetByPersonalDetailsAndTeam(string teamId, string firstName, string lastName, DateTime birthDate, CancellationToken cancellationToken = default(CancellationToken))
		{
			var url = UriBuilder.Create(settings.SportBaseAddress, "gameplayers-ref", "search");
			url = UriBuilder.AppendQueryParameters(url,
				new KeyValuePair<string, string>("teamId", teamId),
				new KeyValuePair<string, string>("firstName", firstName),
				new KeyValuePair<string, string>("lastName", lastName),
				new KeyValuePair<string, string>("birthDate", UriBuilder.FormatDateAsQueryParameter(birthDate)));

			return WebApiClient.Get<PagedResponse<Tuple<GamePlayer<PlayerRef>, Player>>>(url, cancellationToken);
		}

		public Task<PagedResponse<Tuple<GamePlayer<PlayerRef>, Player>>> GetLineupsByTeamInSeason(string seasonId, string teamId, CancellationToken cancellationToken = new CancellationToken())
		{
			// Builds games/{seasonId}/gameplayers/{teamId}, with no paging or query parameters.
			var url = UriBuilder.Create(settings.SportBaseAddress, new[] { "games", seasonId, "gameplayers", teamId });

			return WebApiClient.Get<PagedResponse<Tuple<GamePlayer<PlayerRef>, Player>>>(url, cancellationToken);
		}

		/// <summary>
		/// seasonIDs is comma-joined into a single query value before paging is appended. A null
		/// collection throws ArgumentNullException from string.Join.
		/// </summary>
		public Task<PagedResponse<Game>> GetGamesByPlayerAndSeasons(string playerId, ICollection<string> seasonIDs, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri url = UriBuilder.Create(this.settings.SportBaseAddress, "games", "playerrefs", playerId, "seasons");
			url = UriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("seasonIDs", string.Join(",", seasonIDs)));
			url = UriBuilder.AppendPagingParameters(url, skip, take);
			return this.WebApiClient.Get<PagedResponse<Game>>(url, cancellationToken);
		}

		/// <summary>
		/// Uses the same fixed players/{playerId}/gameplayers route as the generic class.
		/// </summary>
		public async Task<PagedResponse<GamePlayer<PlayerRef>>> GetByPlayer(string playerId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await WebApiClient.Get<PagedResponse<GamePlayer<PlayerRef>>>(UriBuilder.Create(settings.SportBaseAddress, new[] { "players", playerId, "gameplayers" }, skip, take), cancellationToken);
		}
	}
}
