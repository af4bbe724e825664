/*
 * Client for game-player records where the player kind is the type argument T, built on
 * ReadWriteCommands. It reaches the service through the base class's WebApiClient and UriBuilder
 * and keeps only the settings itself. Most routes embed the lowercased type name: a type named
 * Skater gives the collection path SportBaseAddress + "/gameskaters". Each method builds one URI
 * from the sport base address and sends a single GET.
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
	public partial class GamePlayerCommands<T> : ReadWriteCommands<GamePlayer<T>>, IGamePlayersCommands<T>
		where T : IPlayer
	{
		private readonly IWebClientSettings settings;

		public GamePlayerCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
		{
			this.settings = settings;
		}

		/// <summary>
		/// The plural is formed by appending "s" to the lowercased class name, so the path depends
		/// on T's name exactly as written.
		/// </summary>
		protected override string UrlPath => settings.SportBaseAddress + "/game" + typeof(T).Name.ToLower() + "s";

		public Task<PagedResponse<GamePlayer<T>>> GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return WebApiClient.Get<PagedResponse<GamePlayer<T>>>(
				UriBuilder.Create(settings.SportBaseAddress, new[] { "games", gameId, "game" + typeof(T).Name.ToLower() + "s" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// The route is games/{name}s/{playerId}/seasons, without the "game" prefix. Season IDs are
		/// comma-joined into one seasonIDs value, so ["a","b"] gives seasonIDs=a,b. A null
		/// collection makes string.Join throw ArgumentNullException, and an empty one sends an
		/// empty value. Paging is appended after the query parameters.
		/// </summary>
		public Task<PagedResponse<Game>> GetGamesByPlayerAndSeasons(string playerId, ICollection<string> seasonIDs, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			Uri url = UriBuilder.Create(this.settings.SportBaseAddress, "games", typeof(T).Name.ToLower() + "s", playerId, "seasons");
			url = UriBuilder.AppendQueryParameters(url, new KeyValuePair<string, string>("seasonIDs", string.Join(",", seasonIDs)));
			url = UriBuilder.AppendPagingParameters(url, skip, take);
			return this.WebApiClient.Get<PagedResponse<Game>>(url, cancellationToken);
		}

		/// <summary>
		/// This path uses the fixed segment "gameplayers" whatever T is.
		/// </summary>
		public async Task<PagedResponse<GamePlayer<T>>> GetByPlayer(string playerId, int? skip = null, int? take = null, CancellationToken cancellationToken = new CancellationToken())
		{
			return await WebApiClient.Get<PagedResponse<GamePlayer<T>>>(UriBuilder.Create(settings.SportBaseAddress, new[] { "players", playerId, "gameplayers" }, skip, take), cancellationToken);
		}

		/// <summary>
		/// There is no paging here. The path is games/{seasonId}/game{name}s/{teamId}, with the
		/// season ID in the slot where GetByGame puts a game ID.
		/// </summary>
		public Task<PagedResponse<Tuple<GamePlayer<T>, Player>>> GetLineupsByTeamInSeason(string seasonId, string teamId, CancellationToken cancellationToken = default)
		{
			var uri = UriBuilder.Create(settings.SportBaseAddress, "games", seasonId, "game" + typeof(T).Name.ToLower() + "s", teamId);
			return WebApiClient.Get<PagedResponse<Tuple<GamePlayer<T>, Player>>>(uri, cancellationToken);
		}

		/// <summary>
		/// The team ID sits in the path, and the names and birth date go in the query, with the
		/// date formatted by the builder.
		/// </summary>
		public Task<PagedResponse<Tuple<GamePlayer<T>, Player>>> GetByPersonalDetailsAndTeam(string teamId, string firstName, string lastName, DateTime birthDate, CancellationToken cancellationToken = default)
		{
			var uri = UriBuilder.Create(settings.SportBaseAddress, "teams", teamId, "game" + typeof(T).Name.ToLower() + "s", "search");
			uri = UriBuilder.AppendQueryParameters(uri,
				new KeyValuePair<string, string>("firstName", firstName),
				new KeyValuePair<string, string>("lastName", lastName),
				new KeyValuePair<string, string>("birthDate", UriBuilder.FormatDateAsQueryParameter(birthDate)));
			return WebApiClient.Get<PagedResponse<Tuple<GamePlayer<T>, Player>>>(uri, cancellationToken);
		}
	}
}
