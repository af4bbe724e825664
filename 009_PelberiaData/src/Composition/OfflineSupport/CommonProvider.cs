/*
 * Serves sports, leagues, teams, seasons, games, customers and encoding info by pairing a local
 * provider with a web provider and handing both queries to the injected flow, together with a
 * callback that writes the online result into one of the permanent stores. Every store is created
 * once in the constructor from the factory and reused by the query methods; several stores are
 * shared, so sports and leagues each feed one store from both their single-item and list queries.
 * Assets, playlists and live data bypass the flow and the stores and go to the web provider only.
 */
using Pelberia.Client.Data.Composition.OfflineSupport.Helpers;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix.Sport;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class CommonProvider : IDataCommonProvider
{
	/// <summary>
	/// Exposed unchanged through the explicit Local and Remote properties, so callers holding the
	/// interface can reach each side directly.
	/// </summary>
	private readonly IDataCommonProvider _localPermCommon;
	private readonly IDataCommonProvider _webCommon;
	private readonly IPermanentStore<global::LanvaLix.Sport.Sport> _sportsStore;
	private readonly IPermanentStore<League> _leaguesStore;
	private readonly IPermanentStore<Team> _teamsOnlyStore;
	private readonly IPermanentStore<TeamMembersEntity> _customersStore;
	private readonly IPermanentStore<TeamsEntity> _teamsStore;
	private readonly IPermanentStore<SeasonsEntity> _seasonsStore;
	private readonly IPermanentStore<GamesEntity> _gamesByTeamStore;
	private readonly IPermanentStore<LeaguesBySportEntity> _leaguesBySportStore;
	/// <summary>
	/// Unlike the other stores, this one is written with OfflineUpdateData rather than Refresh.
	/// </summary>
	private readonly IPermanentStore<FullGameEncodingInfo> _fullGameEncodingInfoStore;
	private readonly IPermanentStore<global::LanvaLix.Sport.Game> _gamesStore;
	private readonly IFlow _flow;

	public CommonProvider(IDataCommonProvider localPermCommon, IDataCommonProvider webCommon,
		IPermanentStoreFactory permanentStoreFactory, IFlow flow)
	{
		_localPermCommon = localPermCommon;
		_webCommon = webCommon;
		// Only the flow is null-checked here; the two providers are stored as given, and the
		// factory is dereferenced immediately by the store creation below.
		_flow = flow ?? throw new ArgumentNullException(nameof(flow));

		_sportsStore = permanentStoreFactory.CreateSportStore();
		_leaguesStore = permanentStoreFactory.CreateLeaguesStore();
		_teamsOnlyStore = permanentStoreFactory.CreateTeamsOnlyStore();
		_customersStore = permanentStoreFactory.CreateTeamCustomersStore();
		_teamsStore = permanentStoreFactory.CreateTeamsStore();
		_seasonsStore = permanentStoreFactory.CreateSeasonsStore();
		_gamesByTeamStore = permanentStoreFactory.CreateGameEntityStore();
		_leaguesBySportStore = permanentStoreFactory.CreateLeaguesBySportStore();
		_fullGameEncodingInfoStore = permanentStoreFactory.CreateFullGameEncodingInfosStore();
		_gamesStore = permanentStoreFactory.CreateGamesStore();
	}

	IDataCommonProvider IDataCommonProvider.Local
	{
		get
		{
			return _localPermCommon;
		}
	}

	IDataCommonProvider IDataCommonProvider.Remote
	{
		get
		{
			return _webCommon;
		}
	}

	public Task<global::LanvaLix.Sport.Sport> GetSport(string sportId, CancellationToken cancellation = default)
	{
		// The store callback refreshes with the caller's cancellation token, not the per-query
		// token the flow passes into the local and web lambdas; the same pattern is used by every
		// query method below.
		return _flow.ProcessQuery(async cancel => await _localPermCommon.GetSport(sportId, cancel).ConfigureAwait(false),
			async cancel => await _webCommon.GetSport(sportId, cancel).ConfigureAwait(false),
			sport => _sportsStore.Refresh(sport.OnlineResult.Result, cancellation),
			cancellation);
	}

	public Task<IEnumerable<LanvaLix.Security.UserRef>> GetCustomersByTeam(string teamId,
		CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel =>
				await _localPermCommon.GetCustomersByTeam(teamId, cancel)
					.ConfigureAwait(false),
			async cancel => await _webCommon.GetCustomersByTeam(teamId, cancel).ConfigureAwait(false),
			customers => _customersStore.Refresh(
				new TeamMembersEntity(teamId, customers.OnlineResult.Result.ToArray()),
				cancellation), cancellation);
	}

	public Task<IEnumerable<global::LanvaLix.Sport.Sport>> GetSports(CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async sportsCancellation =>  //local 
				await _localPermCommon.GetSports(sportsCancellation)
					.ConfigureAwait(false),
			async sportsCancellation =>  //web
				await _webCommon.GetSports(sportsCancellation).ConfigureAwait(false),
			sports => _sportsStore.Refresh(sports.OnlineResult.Result,
				cancellation), cancellation);
	}

	public Task<League> GetLeague(string leagueId, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel =>  //local
				await _localPermCommon.GetLeague(leagueId, cancel).ConfigureAwait(false),
			async cancel =>  //web
				await _webCommon.GetLeague(leagueId, cancel).ConfigureAwait(false),
			league => _leaguesStore.Refresh(league.OnlineResult.Result, cancellation), cancellation);
	}

	public Task<Team> GetTeam(string teamId, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(async cancel => //local
				await _localPermCommon.GetTeam(teamId, cancel).ConfigureAwait(false),
			async cancel =>  //web
				await _webCommon.GetTeam(teamId, cancel).ConfigureAwait(false),
			team => _teamsOnlyStore.Refresh(team.OnlineResult.Result, cancellation), cancellation);
	}

	public Task<IEnumerable<League>> GetLeagues(CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async leaguesCancellation => //local
			{
				return await _localPermCommon.GetLeagues(leaguesCancellation).ConfigureAwait(false);
			},
			async leaguesCancellation => //web
				await _webCommon.GetLeagues(leaguesCancellation).ConfigureAwait(false),
			sports => _leaguesStore.OfflineUpdate(sports, cancellation), cancellation);
	}

	public Task<IEnumerable<Season>> GetSeasonsByLeague(string leagueId, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(async cancel => await _localPermCommon.GetSeasonsByLeague(leagueId, cancel).ConfigureAwait(false),
			async cancel => await _webCommon.GetSeasonsByLeague(leagueId, cancel).ConfigureAwait(false),
			seasons => _seasonsStore.Refresh(new SeasonsEntity(leagueId, seasons.OnlineResult.Result), cancellation), cancellation);
	}

	public Task<IEnumerable<Team>> GetTeamsByLeague(string leagueId, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel => //local
				await _localPermCommon.GetTeamsByLeague(leagueId,
					cancel).ConfigureAwait(false),
			async cancel => //web
				await _webCommon.GetTeamsByLeague(leagueId, cancel).ConfigureAwait(false),
			teams => _teamsStore.Refresh(new TeamsEntity(leagueId, teams.OnlineResult.Result),
				cancellation), cancellation);
	}

	public Task<IEnumerable<global::LanvaLix.Sport.Game>> GetGamesByTeamAndSeason(string teamId, string seasonId,
		DateTime? fromDate, DateTime? toDate, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel => //local
				await _localPermCommon.GetGamesByTeamAndSeason(teamId, seasonId,
					fromDate, toDate, cancellation: cancel).ConfigureAwait(false),
			async cancel => //web
				await _webCommon.GetGamesByTeamAndSeason(teamId, seasonId,
					fromDate, toDate, cancellation: cancel).ConfigureAwait(false),
			games => _gamesByTeamStore.Refresh(new GamesEntity(teamId, seasonId, games.OnlineResult.Result),
				cancellation), context =>
			{
				// Post-processes whatever result the flow's context carries, narrowing it to the
				// requested date window.
				var games = context.Result;
				if (fromDate.HasValue)
				{
					// The bound is exclusive: a game dated exactly fromDate is dropped, and when
					// fromDate is null no lower filter is applied.
					games = games.Where(g => g.Date > fromDate);
				}
				if (toDate.HasValue)
				{
					// Also exclusive, so with both bounds set only games strictly between them
					// remain; Where is deferred, so the filtering runs when the caller enumerates.
					games = games.Where(g => g.Date < toDate);
				}

				// The filtering is synchronous, so the already-computed sequence is wrapped in a
				// completed task.
				return Task.FromResult(games);
			}, cancellation);
	}

	public Task<IEnumerable<League>> GetLeaguesByUserSport(string userSportId, CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel =>
			{
				return await _localPermCommon.GetLeaguesByUserSport(userSportId, cancel).ConfigureAwait(false);
			},
			async cancel =>
				await _webCommon.GetLeaguesByUserSport(userSportId, cancel).ConfigureAwait(false),
			leagues => _leaguesBySportStore.Refresh(
				new LeaguesBySportEntity(userSportId, leagues.OnlineResult.Result), cancellation), cancellation);
	}

	public Task<IEnumerable<FullGameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds,
		CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel =>
			{
				return await _localPermCommon.GetFullGameEncodingInfos(assetIds, cancel).ConfigureAwait(false);
			},
			async cancel => await _webCommon.GetFullGameEncodingInfos(assetIds, cancel).ConfigureAwait(false),
			gamesInfo => _fullGameEncodingInfoStore.OfflineUpdateData(gamesInfo, cancellation), cancellation);
	}

	public Task<IEnumerable<string>> GetAssetsForGame(uint gameIid, CancellationToken cancellation = default)
	{
		// Goes straight to the web provider with no local query and no store update, so it has no
		// offline copy here.
		return _webCommon.GetAssetsForGame(gameIid, cancellation);
	}

	public Task<global::LanvaLix.Sport.Game> GetGame(string gameId,
		CancellationToken cancellation = default)
	{
		return _flow.ProcessQuery(
			async cancel => //local
				await _localPermCommon.GetGame(gameId,
					cancel).ConfigureAwait(false),
			async cancel => //web
				await _webCommon.GetGame(gameId, cancel).ConfigureAwait(false),
			game => _gamesStore.Refresh(game.OnlineResult.Result,
				cancellation), cancellation);
	}

	public Task<global::LanvaLix.Editor.Playlist> GetPlaylist(string playlistId, CancellationToken cancellation = default)
	{
		// Like GetAssetsForGame, served only by the web provider and never stored.
		return _webCommon.GetPlaylist(playlistId, cancellation);
	}
	
	public Task<global::LanvaLix.Editor.LiveGameClipsResponse> GetLiveData(string gameId,
		DateTime? updatesAfter,
		CancellationToken cancellation = default)
	{
		// Forwards updatesAfter unchanged to the web provider; nothing is cached, so every call
		// reaches the web side.
		return _webCommon.GetLiveData(gameId, updatesAfter, cancellation);
	}
}
