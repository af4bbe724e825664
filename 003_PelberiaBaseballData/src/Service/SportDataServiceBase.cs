/*
 * Loads leagues, seasons and teams for one of two sports from IBaseballDataProvider, maps each raw
 * record through the shared DataMapper into data contracts, and builds model objects with
 * ModelBuilder. A boolean isBaseball picks one of two fixed sport id literals. The user-team path
 * keeps state: GetLeaguesForUserTeam fills the static TeamGames array from either completed games
 * or practice sessions. GetSeasonsForUserTeam and GetTeamsBySeasonForUserTeam then only filter
 * that array without fetching anything, so they return empty until it has been filled.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Game = Pelberia.Baseball.Model.Games.Game;
using League = Pelberia.Baseball.Model.Games.League;
using Season = Pelberia.Baseball.Model.Games.Season;
using Team = Pelberia.Baseball.Model.Games.Team;
using BatballGame = Pelberia.Baseball.DataContracts.Baseball.BatballGame;

namespace Pelberia.Baseball.Data.Service;

public abstract class SportDataServiceBase : ISportDataServiceBase
{
    protected readonly IBaseballDataProvider DataProvider;
    protected readonly DataMapper DataMapper;

    private readonly ITimeZonesProvider _timeZonesProvider;

    /// <summary>
    /// Because this is static, every instance and subclass shares it. Each call to
    /// GetLeaguesForUserTeam replaces it, and the two other ForUserTeam readers see whatever the
    /// latest call stored.
    /// </summary>
    public static Game[] TeamGames;

    protected SportDataServiceBase(IBaseballDataProvider dataProvider, ITimeZonesProvider timeZonesProvider)
    {
        DataProvider = dataProvider;
        _timeZonesProvider = timeZonesProvider;
        // The mapper comes from the static DataMapper.Instance, not from the constructor
        // arguments.
        DataMapper = DataMapper.Instance;
    }

    public virtual async Task<IEnumerable<League>> GetLeagues(bool isBaseball, CancellationToken cancellationToken = default)
    {
        // When isBaseball is true the first literal is used, otherwise the second; the same choice
        // recurs in every sport-scoped method below.
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";

        var leagues = await DataProvider.Leagues.GetBySport(sportId, cancellation: cancellationToken);

        // If the provider returns null, the null-conditional leaves mappedLeagues null. Otherwise
        // the projection is lazy and runs only when ModelBuilder enumerates it.
        var mappedLeagues = leagues?.Select(DataMapper.Map<DataContracts.Sport.League>);

        return ModelBuilder.BuildLeagues(mappedLeagues)
            .OrderBy(l => l.Name)
            .ToArray();
    }

    /// <summary>
    /// This follows the same pipeline as GetLeagues, but GetScopedBySport supplies the leagues.
    /// </summary>
    public virtual async Task<IEnumerable<League>> GetScopedLeagues(bool isBaseball, CancellationToken cancellationToken = default)
    {
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";

        var leagues = await DataProvider.Leagues.GetScopedBySport(sportId, cancellationToken);

        var mappedLeagues = leagues?.Select(DataMapper.Map<DataContracts.Sport.League>);

        return ModelBuilder.BuildLeagues(mappedLeagues)
            .OrderBy(l => l.Name)
            .ToArray();
    }

    public virtual async Task<IEnumerable<League>> GetLeaguesForUserTeam(bool isBaseball, bool includeCopied,
        bool loadingGames, CancellationToken cancellationToken = default)
    {
        // loadingGames chooses where TeamGames comes from: finished real games, or practice
        // sessions treated as games.
        if (loadingGames)
            await PopulateTeamGamesFromGames(isBaseball, includeCopied, cancellationToken);
        else
            await PopulateTeamGamesFromSessions(isBaseball, includeCopied, cancellationToken);

        // A null TeamGames yields an empty sequence. Otherwise each game's league is taken,
        // repeats are removed by League's equality, and the result is ordered by Name.
        return (TeamGames ?? Array.Empty<Game>())
            .Select(g => g.Season.League)
            .Distinct()
            .OrderBy(l => l.Name);
    }

    private async Task PopulateTeamGamesFromGames(bool isBaseball, bool includeCopied,
        CancellationToken cancellationToken = default)
    {
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";
        // Cancelled and in-progress games are fetched along with final and early completed ones.
        var statuses = new[] { GameStatus.Final, GameStatus.CompletedEarly, GameStatus.InProgress, GameStatus.Cancelled };

        var games = await DataProvider.Games.GetByCurrentUserTeamAndStatus(statuses, cancellationToken);

        // Only games whose Phase includes the Completed flag are kept. They are ordered newest first,
        // and that order carries into TeamGames.
        var dbGames = games?
            .Where(x => x.Phase.HasFlag(LanvaLix.Sport.LoggingPhase.Completed))
            .Select(DataMapper.Map<BatballGame>)
            .OrderByDescending(g => g.Date);

        // When the provider returns null, TeamGames is not reassigned and keeps its previous
        // value.
        if (dbGames != null)
            SetTeamGames(includeCopied, dbGames, sportId, _timeZonesProvider);
    }

    private async Task PopulateTeamGamesFromSessions(bool isBaseball, bool includeCopied,
        CancellationToken cancellationToken = default)
    {
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";
        var sessions = await PracticeSessionsDataServiceBase.GetPracticeSessions(DataProvider, _timeZonesProvider, isBaseball, cancellationToken);

        SetTeamSessionsAsGames(includeCopied, sessions, sportId);
    }

    private static void SetTeamGames(bool includeCopied, IOrderedEnumerable<BatballGame> dbGames, string sportId,
        ITimeZonesProvider timeZonesProvider)
    {
        // Only games of the requested sport are kept, and when includeCopied is false any game
        // with SourceInfo set is also dropped. Example: with includeCopied false and three
        // matching games, one of them copied, two games are built.
        TeamGames = dbGames
            .Where(g => g.Sport.Id == sportId && (includeCopied || g.SourceInfo is null))
            .BuildGames(timeZonesProvider)
            .ToArray();
    }

    private static void SetTeamSessionsAsGames(bool includeCopied, IEnumerable<PracticeSession> sessions, string sportId)
    {
        // This applies the same sport and copy filter as SetTeamGames and also excludes
        // LiveScrimmage sessions. Cast<Game> needs each remaining session to be a Game at runtime;
        // one that is not makes ToArray throw InvalidCastException.
        TeamGames = sessions
            .Where(s => s.SportId == sportId && (includeCopied || s.SourceInfo is null) && s.PracticeType != PracticeSessionType.LiveScrimmage)
            .Cast<Game>()
            .ToArray();
    }

    public virtual async Task<IEnumerable<Season>> GetSeasons(EntityId leagueId, CancellationToken cancellationToken = default)
    {
        // The single league id is wrapped in a one-element collection because GetByLeagues takes a
        // set of ids.
        var seasons = await DataProvider.Seasons.GetByLeagues([leagueId.Id], cancellation: cancellationToken);

        var mappedSeasons = seasons?.Select(DataMapper.Map<Pelberia.Baseball.DataContracts.Sport.Season>);

        return ModelBuilder.BuildSeasons(mappedSeasons);
    }

    public virtual async Task<IEnumerable<Season>> GetScopedSeasons(EntityId leagueId, CancellationToken cancellationToken = default)
    {
        var seasons = await DataProvider.Seasons.GetScopedByLeague(leagueId, cancellationToken);

        var mappedSeasons = seasons?.Select(DataMapper.Map<Pelberia.Baseball.DataContracts.Sport.Season>);

        return ModelBuilder.BuildSeasons(mappedSeasons);
    }

    public virtual Task<IEnumerable<Season>> GetSeasonsForUserTeam(EntityId leagueId, bool includeCopied,
        CancellationToken cancellationToken = default)
    {
        // Only the cached TeamGames is read, so the result is empty if GetLeaguesForUserTeam has
        // not filled it yet.
        if (TeamGames == null)
            return Task.FromResult(Enumerable.Empty<Season>());

        // The copy filter is applied again here, so passing includeCopied false excludes copied
        // games even when TeamGames was built with true. Seasons are returned newest Year first.
        var seasons = TeamGames
            .Where(g => g.Season.League.Id.Id == leagueId.Id && (includeCopied || g.SourceInfo is null))
            .Select(g => g.Season)
            .Distinct()
            .OrderByDescending(s => s.Year);

        return Task.FromResult(seasons.AsEnumerable());
    }


    public virtual async Task<IEnumerable<Team>> GetTeamsByLeague(EntityId leagueId, CancellationToken cancellationToken = default)
    {
        var teams = await DataProvider.Teams.GetByLeague([leagueId.Id], syncToOffline: false, cancellation: cancellationToken);

        var mappedTeams = teams?.Select(DataMapper.Map<DataContracts.Sport.Team>);

        return ModelBuilder.BuildTeams(mappedTeams);
    }

    public virtual async Task<IEnumerable<Team>> GetTeamsBySeason(
        bool isBaseball,
        EntityId seasonId,
        CancellationToken cancellationToken = default)
    {
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";

        var teams = await DataProvider.Teams.GetBySeason(sportId, seasonId.Id, syncToOffline: false, cancellation: cancellationToken);

        var mappedTeams = teams?.Select(DataMapper.Map<DataContracts.Sport.Team>);

        // When the provider returns null, the caller receives an empty array instead of a null
        // sequence.
        return mappedTeams != null ? ModelBuilder.BuildTeams(mappedTeams) : Array.Empty<Team>();
    }

    public virtual async Task<IEnumerable<Team>> GetScopedTeamsBySeason(bool isBaseball, EntityId seasonId,
        CancellationToken cancellationToken = default)
    {
        var sportId = isBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb";

        var teams = await DataProvider.Teams.GetScopedBySeason(sportId, seasonId.Id, cancellationToken);

        var mappedTeams = teams?.Select(DataMapper.Map<DataContracts.Sport.Team>);

        return mappedTeams != null ? ModelBuilder.BuildTeams(mappedTeams) : Array.Empty<Team>();
    }

    public virtual Task<IEnumerable<Team>> GetTeamsBySeasonForUserTeam(EntityId seasonId, bool includeCopied,
        CancellationToken cancellationToken = default)
    {
        if (TeamGames == null)
            return Task.FromResult(Enumerable.Empty<Team>());

        // The filtered games are materialized once because both the home and the away queries
        // below enumerate them.
        var teamGames = TeamGames.Where(g => g.Season.Id.Id == seasonId.Id && (includeCopied || g.SourceInfo is null)).ToArray();
        var homeTeams = teamGames.Select(g => g.HomeTeam.Team);
        // Games without an AwayTeam contribute only their home team.
        var awayTeams = teamGames.Where(g => g.AwayTeam != null).Select(g => g.AwayTeam!.Team);
        // Union already drops repeats by Team's equality, and the result is ordered by FullName.
        // Example: the games A vs B and A with no away team give home A, A and away B, which
        // combine to A and B.
        var teams = homeTeams.Union(awayTeams).Distinct().OrderBy(t => t.FullName);

        return Task.FromResult(teams.AsEnumerable());
    }
}
