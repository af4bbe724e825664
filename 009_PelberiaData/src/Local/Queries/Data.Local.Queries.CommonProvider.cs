/*
 * Serves reference data from offline permanent stores: sports, leagues, teams, seasons, team
 * members, games and full-game encoding info. Each entity shape has its own store, and all of them
 * are created once in the constructor. Several stores hold wrapper entities keyed by a parent id
 * such as a league, team or sport, and their lists are unwrapped on read, so a missing key yields
 * null rather than an empty list. Every implemented query checks cancellation before touching a
 * store. The playlist, live-data and assets-for-game queries throw NotImplementedException instead
 * of answering offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Security;

namespace Pelberia.Data.Local.Queries;

public class LocalCommonProvider : IDataCommonProvider
{
    private readonly IPermanentStore<Sport> _sportsStore;
    private readonly IPermanentStore<League> _leaguesStore;
    /// <summary>
    /// Holds bare Team records looked up by team id. This is separate from _teamsStore, which holds
    /// per-league team lists.
    /// </summary>
    private readonly IPermanentStore<Team> _teamsOnlyStore;
    private readonly IPermanentStore<TeamMembersEntity> _teamCustomersStore;
    private readonly IPermanentStore<SeasonsEntity> _seasonsStore;
    private readonly IPermanentStore<TeamsEntity> _teamsStore;
    /// <summary>
    /// Holds GamesEntity records, each carrying a TeamId, a SeasonId and a list of games.
    /// _gamesStore instead holds single Game records keyed by game id.
    /// </summary>
    private readonly IPermanentStore<GamesEntity> _gameEntityStore;
    private readonly IPermanentStore<LeaguesBySportEntity> _leaguesBySportStore;
    private readonly IPermanentStore<FullGameEncodingInfo> _fullGameEncodingInfoStore;
    private readonly IPermanentStore<Game> _gamesStore;

    public LocalCommonProvider(IPermanentStoreFactory permanentStoreFactory)
    {
        _sportsStore = permanentStoreFactory.CreateSportStore();
        _leaguesStore = permanentStoreFactory.CreateLeaguesStore();
        _teamsOnlyStore = permanentStoreFactory.CreateTeamsOnlyStore();
        _teamCustomersStore = permanentStoreFactory.CreateTeamCustomersStore();
        _seasonsStore = permanentStoreFactory.CreateSeasonsStore();
        _teamsStore = permanentStoreFactory.CreateTeamsStore();
        _gameEntityStore = permanentStoreFactory.CreateGameEntityStore();
        _leaguesBySportStore = permanentStoreFactory.CreateLeaguesBySportStore();
        _fullGameEncodingInfoStore = permanentStoreFactory.CreateFullGameEncodingInfosStore();
        _gamesStore = permanentStoreFactory.CreateGamesStore();
    }

    public async Task<Sport?> GetSport(string sportId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return await _sportsStore.GetAsync(sportId, cancellation).ConfigureAwait(false);
    }

    public async Task<IEnumerable<Sport>> GetSports(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var sports = await _sportsStore.QueryAsync(null, cancellation).ConfigureAwait(false);
        // Sports are sorted with the newest Updated value first. The ordering is deferred until
        // the caller enumerates.
        return sports.OrderByDescending(s => s.Updated);
    }

    public Task<League?> GetLeague(string leagueId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return _leaguesStore.GetAsync(leagueId, cancellation);
    }

    public Task<Team?> GetTeam(string teamId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return _teamsOnlyStore.GetAsync(teamId, cancellation);
    }

    public async Task<IEnumerable<League>> GetLeagues(CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return await _leaguesStore.QueryAsync(null, cancellation).ConfigureAwait(false);
    }

    public async Task<IEnumerable<UserRef>?> GetCustomersByTeam(string teamId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var storeResult = await _teamCustomersStore.GetAsync(teamId, cancellation).ConfigureAwait(false);
        // The store entry is keyed by team id. When no entry exists, the result is null, not an
        // empty sequence.
        return storeResult?.Customers;
    }

    public async Task<IEnumerable<Season>?> GetSeasonsByLeague(string leagueId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var storeResult = await _seasonsStore.GetAsync(leagueId, cancellation).ConfigureAwait(false);
        return storeResult?.Seasons;
    }

    public async Task<IEnumerable<Team>?> GetTeamsByLeague(string leagueId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // Team lists are looked up by league id, not by team id.
        var storeResult = await _teamsStore.GetAsync(leagueId, cancellation).ConfigureAwait(false);
        return storeResult?.Teams;
    }

    public async Task<IEnumerable<Game>?> GetGamesByTeamAndSeason(string teamId, string seasonId, DateTime? fromDate, DateTime? toDate, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        var queryCriteria = new ExpressionBuilder<GamesEntity>()
            .When(teamId, g => g.TeamId == teamId)
            .When(seasonId, g => g.SeasonId == seasonId)
            .Build();

        var queryResult = await _gameEntityStore.QueryAsync(queryCriteria, cancellation).ConfigureAwait(false);
        // Each matching entity contributes its whole Games list. For example, two entities holding
        // 3 and 2 games flatten into one sequence of 5.
        var games = queryResult.SelectMany(e => e.Games);
        return games;
    }

    public async Task<IEnumerable<League>?> GetLeaguesByUserSport(string userSportId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // Leagues are keyed by the user sport id that is passed in.
        var leagueEntity = await _leaguesBySportStore.GetAsync(userSportId, cancellation).ConfigureAwait(false);
        return leagueEntity?.Leagues;
    }

    public async Task<IEnumerable<FullGameEncodingInfo>?> GetFullGameEncodingInfos(string[]? assetIds, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // A null id array is treated as empty, which leaves the full set unfiltered.
        assetIds ??= [];
        var result = await _fullGameEncodingInfoStore.QueryAsync(null, cancellation).ConfigureAwait(false);
        if (assetIds != null && assetIds.Any())
        {
            // Only records whose AssetId appears in assetIds are kept. This filter runs in memory,
            // after the whole store has been queried.
            result = result.Where(t => assetIds.Contains(t.AssetId));
        }

        return result;
    }

    public Task<Game?> GetGame(string gameId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        return _gamesStore.GetAsync(gameId, cancellation);
    }

    public Task<IEnumerable<string>> GetAssetsForGame(uint gameIid, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<Playlist> GetPlaylist(string playlistId, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }

    public Task<LiveGameClipsResponse> GetLiveData(string gameId, DateTime? updatesAfter, CancellationToken cancellation = default)
    {
        throw new NotImplementedException("No offline support for this query");
    }
}
