/*
 * Serves game data from fixed and in-memory sources instead of a real store, for the
 * `IGamesDataService` contract. Team searches go through the base class's `GetGamesByTeam` and are
 * narrowed by month. Multi-game searches answer straight from the games already selected in each
 * `DataFilter`, and unknown schedules come back empty. Most methods return completed tasks, so
 * callers get results without waiting on I/O.
 */
using System.Collections;
using static System.CommonContract;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Data.Service;

public class FakeGamesDataService : FakeGamesDataServiceBase, IGamesDataService
{
    public override async Task LoadGameDetails(bool ignoreUserScopes, Game game, DataSourceType dataSource, IEnumerable<DataSourceType> additionalDataSourcesToLoad, bool includeTrackManFields = true, CancellationToken cancellationToken = default)
    {
        // The game's base info comes with the game (GetGameWithoutDetails); the players come from
        // the sample data, the one game detail the base loads.
        await LoadGamePlayers(ignoreUserScopes, game, cancellationToken);

        AddFakeAngles(game);
    }

    /// <summary>
    /// The team's games of the season (the fake games), in the month when one is given.
    /// </summary>
    public async Task<IEnumerable<Game>> SearchGames(DataSourceType source, Season season, Team team, int? month, CancellationToken cancellation = default)
    {
        // The team and season come in as wrapped ids, and their inner `Id` strings are passed to
        // the base lookup.
        var games = await GetGamesByTeam(team.Id.Id, true, season.Id.Id, cancellation: cancellation);
        // A null month keeps every game. With month 5, only games whose `Date.Month` is 5 remain.
        // The filter is lazy and runs when the caller enumerates.
        return games.Where(g => !month.HasValue || g.Date.Month == month.Value);
    }

    public Task<IReadOnlyCollection<IMultiGameGame>> SearchGames(DataFilter filter, CancellationToken cancellationToken = default)
    {
        RequiresArgumentNotNull(filter != null, nameof(filter));

        // `ToList` copies the selection, so adding the fallback below leaves the filter's own
        // collection unchanged.
        var games = filter.GamesFilter.Selected.ToList();
        if (games.IsEmpty())
        {
            // An empty selection yields exactly one game, the reference game, so callers never
            // receive an empty result.
            games.Add(new MultiGameGame(DbConstants.Games.ReferenceGame1));
        }
        return Task.FromResult<IReadOnlyCollection<IMultiGameGame>>(games);
    }


    public async Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiGameEvents(DataFilter[] filters, IProgress<string> progressReporter, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        Dictionary<DataFilter, List<MultiGameGame>> dataFilterEvents = [];

        // Each selected game is appended to its filter's list in the shared dictionary. The async
        // lambdas contain no await, so each one runs to completion as it is created.
        var tasks = filters.SelectMany(dataFilter =>
        {
            // `Cast` throws `InvalidCastException` if a selected item is not a `MultiGameGame`.
            return dataFilter.GamesFilter.Selected.Cast<MultiGameGame>()
                .Select(async multiGameEvent =>
                {
                    if (!dataFilterEvents.TryGetValue(dataFilter, out var gameEvents))
                    {
                        gameEvents = new List<MultiGameGame>();
                        dataFilterEvents.Add(dataFilter, gameEvents);
                    }

                    gameEvents.Add(multiGameEvent);
                });
        });

        await Task.WhenAll(tasks);

        // Filters with no selected games never get an entry, so they are absent from the result.
        return dataFilterEvents.ToDictionary(p => p.Key, p => (IEnumerable<IMultiGameGame>)p.Value);
    }

    public Task<IReadOnlyList<Game>> GetTeamSchedule(EntityId teamId, EntityId seasonId, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Every team and season yields an empty schedule.
        return Task.FromResult<IReadOnlyList<Game>>(Array.Empty<Game>());
    }

    public Task<IEnumerable<IMultiGameGame>> GetMultiGameGames(string[] gameIds, CancellationToken cancellationToken = default)
    {
        // Duplicate ids collapse in the set. A null array makes the `HashSet` constructor throw.
        var gamesIdsHash = new HashSet<string>(gameIds);
        return Task.FromResult(_games.Where(game => gamesIdsHash.Contains(game.Id.Id)).Select(game => new MultiGameGame(game)).Cast<IMultiGameGame>());
    }

    private void AddDefaultSeason(IEnumerable<GamePlayer> players, Season season)
    {
        foreach (var player in players)
        {
            player.Player.History.Seasons.Add(season, player.GameTeam.Team);
        }
    }

    private void AddFakeAngles(Game game)
    {
        // Gathers the assets of every pitch in the top-half at-bats of each inning; bottom halves
        // are not visited.
        var videos = game.Innings.SelectMany(inning =>
            from cuts in
                from bats in inning.Top.AtBats
                from pitches in bats.Pitches
                select new { bats, pitches }
            from asset in cuts.pitches.Assets
            select asset);
        foreach (var videoAsset in videos)
        {
        }
    }

    private readonly List<Game> _games = [];
}
