/*
 * Reads sport data from the remote service: sports, leagues, teams, seasons, games, playlists and
 * live clip data, plus team users and encoder-file data. Every method that reaches the service
 * builds its client from the caller's token. Most methods also pass that token through the
 * token-mapping factory before handing it to the request. Single-item lookups pass the response
 * and a phrase naming the operation to ServiceResponseChecker, then return its Result. Most list
 * lookups go through PagedResponseExtensions.ReadAll, whose page callback receives how many items
 * were already read. The two factories are the only state, set once in the constructor.
 */
using Pelberia.Api.Commands.Sport;
using Pelberia.Client;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Operations;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace Pelberia.Data.Web.Queries;

using Season = LanvaLix.Sport.Season;

public class WebCommonProvider : IDataCommonProvider
{
	/// <summary>
	/// Builds a client for a given caller token; it is called anew in each public method rather
	/// than stored, so each call gets the client the factory returns for its own token.
	/// </summary>
	private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
	/// <summary>
	/// Maps the caller's token to the token handed to a request; it is invoked once per request,
	/// which means once per page inside the paged callbacks.
	/// </summary>
	private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

	public WebCommonProvider(
		Func<CancellationToken, ISynergyClient> clientFactory,
		Func<CancellationToken, CancellationToken> ctsFactory) {
		_clientFactory = clientFactory;
		_ctsFactory = ctsFactory;
	}

	public async Task<Sport> GetSport(string sportId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Sport.Sports.Get(sportId, true, _ctsFactory(cancellation));
		// Result is read only after the response has gone through the checker with the operation
		// phrase.
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting sport metadata");
		return serverResponse.Result;
	}

	public async Task<IEnumerable<Sport>> GetSports(CancellationToken cancellation = default) {
		// The client is built once, outside the page callback, while a fresh mapped token is taken
		// for every page request.
		var client = _clientFactory(cancellation);
		return await PagedResponseExtensions.ReadAll<Sport>("getting all sports", async alreadyRead => {
			ISportsCommands sports = client.Sport.Sports;
			CancellationToken cancellationToken = _ctsFactory(cancellation);
			int? skip = null;
			int? take = null;
			return await sports.Get(skip, take, cancellationToken);
		});
	}

	public async Task<League> GetLeague(string leagueId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Sport.Leagues.Get(leagueId, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting league metadata");
		return serverResponse.Result;
	}

	public async Task<Team> GetTeam(string teamId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Sport.Teams.Get(teamId, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting team metadata");
		return serverResponse.Result;
	}

	public async Task<IEnumerable<League>> GetLeagues(CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		return await PagedResponseExtensions.ReadAll<League>("getting all leagues", async alreadyRead => {
			ILeaguesCommands leagues = client.Sport.Leagues;
			CancellationToken cancellationToken = _ctsFactory(cancellation);
			int? skip = null;
			int? take = null;
			return await leagues.Get(skip, take, cancellationToken);
		});
	}

	public async Task<IEnumerable<UserRef>> GetCustomersByTeam(string teamId, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		return await PagedResponseExtensions.ReadAll<UserRef>("getting users by team", async alreadyRead => {
			Pelberia.Api.Commands.Security.IUsersCommands users = client.Security.Users;
			UserStatus userStatus = UserStatus.All;
			// The offset follows the count already collected: after a first page of 200 users the
			// next request starts at 200, with the page size left null.
			int? skip = alreadyRead;
			int? take = null;
			CancellationToken cancellationToken = _ctsFactory(cancellation);
			return await users.GetTeamUsers(userStatus, skip, take, cancellationToken);
		});
	}

	public async Task<IEnumerable<Season>> GetSeasonsByLeague(string leagueId, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		return await PagedResponseExtensions.ReadAll("getting seasons by league", async alreadyRead => {
			global::Pelberia.Api.Commands.Sport.ISeasonsCommands seasons = client.Sport.Seasons;
			int? skip = alreadyRead;
			int? take = null;
			CancellationToken cancellationToken = _ctsFactory(cancellation);
			return await seasons.GetByLeague(leagueId, skip, take, cancellationToken);
		});
	}

	public async Task<IEnumerable<Team>> GetTeamsByLeague(string leagueId, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);

		// Pages of up to 5000 teams are requested, each starting at the number already read, so
		// the offsets run 0, 5000, 10000 until ReadAll stops.
		return await PagedResponseExtensions.ReadAll("getting teams by league", async alreadyRead =>
			await client.Sport.Teams.GetByLeague(leagueId, alreadyRead, 5000, _ctsFactory(cancellation)));
	}

	public async Task<IEnumerable<Game>> GetGamesByTeamAndSeason(string teamId, string seasonId, DateTime? fromDate, DateTime? toDate,
		CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		// Sends the team, season and optional date range, with an empty string and nulls in the
		// remaining filter and page-size slots; the offset is the count already read.
		return await PagedResponseExtensions.ReadAll("getting teams by league", async alreadyRead =>
			await client.Sport.Games.GetByTeam(teamId, seasonId, string.Empty, fromDate, toDate, null, alreadyRead, null, _ctsFactory(cancellation)));
	}


	public async Task<IEnumerable<League>> GetLeaguesByUserSport(string userSportId, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		// The offset is the count already read and the page size is left null.
		return await PagedResponseExtensions.ReadAll("getting teams by league", async alreadyRead =>
			await client.Sport.Leagues.GetBySport(userSportId, alreadyRead, null, _ctsFactory(cancellation)));
	}


	public async Task<IEnumerable<FullGameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds, CancellationToken cancellation = default) {
		// Null or empty id arrays return an empty sequence without building a client or calling
		// the service.
		if (assetIds == null || !assetIds.Any()) {
			return Enumerable.Empty<FullGameEncodingInfo>();
		}

		var client = _clientFactory(cancellation);
		var ctsFactory = _ctsFactory(cancellation);
		// This call takes the mapped token, and its response is not run through
		// ServiceResponseChecker.
		var gameEncodingInfos = await client.Operations.EncoderFiles.GetFullGameEncodingInfos(assetIds, ctsFactory);
		// Copies only AssetId, Title and Date into the local FullGameEncodingInfo type and
		// materializes the list, so enumerating the result again does not re-run the projection.
		return gameEncodingInfos.Select(fgi => new FullGameEncodingInfo {
			AssetId = fgi.AssetId,
			Title = fgi.Title,
			Date = fgi.Date
		}).ToList();
	}

	public async Task<IEnumerable<string>> GetAssetsForGame(uint gameIid, CancellationToken cancellation = default) {
		var query = _clientFactory(cancellation).Operations.EncoderFiles;
		// Search is given only the numeric game id; the other three arguments are null.
		var files = await query.Search(null, gameIid, null, null);
		// Orders by upload angle, then by segment number within an angle, and keeps only file
		// names: (angle 1, seg 2), (angle 0, seg 5), (angle 1, seg 1) yields angle 0 seg 5, angle
		// 1 seg 1, angle 1 seg 2.
		return files.OrderBy(f => f.UploadAngleId).ThenBy(f => f.EncoderSegmentNo).Select(f => f.EncoderFileName).ToList();
	}

	public async Task<Game> GetGame(string gameId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Sport.Games.Get(gameId, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting game metadata");
		return serverResponse.Result;
	}

	public async Task<Playlist> GetPlaylist(string playlistId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Editor.Playlists.Get(playlistId, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting playlist");
		return serverResponse.Result;
	}

	public async Task<LanvaLix.Editor.LiveGameClipsResponse> GetLiveData(string gameId,
		DateTime? updatesAfter, CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		// updatesAfter is copied into the request as is, so a null value leaves UpdatesAfter
		// unset.
		var serverResponse = await client.Editor.Live.Get(new() {
			GameId = gameId,
			UpdatesAfter = updatesAfter
		}, _ctsFactory(cancellation));

		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "getting live data");
		return serverResponse.Result;
	}
}
