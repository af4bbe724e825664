using System;
using System.Linq;
using System.Net.Http;
using Pelberia.Api.Commands;
using Pelberia.Client;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Operations;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Data.Offline;
using System.Collections.Generic;
using Pelberia.Api.Commands.Operations;
using Pelberia.Data.OfflineSupport;

namespace Pelberia.Baseball.Data.Provider.Web;

/// <summary>
/// Provides data access operations for baseball games, enabling retrieval, creation, update, and deletion of game records via remote web APIs for baseball games.
/// </summary>
/// <remarks>This class is a web-based implementation of the game data provider interface. It supports operations using a web client, and is suitable for applications requiring remote access to baseball game data. The class must be constructed with a valid web client instance, and not all methods may be supported by all implementations. Use this class when you need to interact with game data over the web, such as retrieving box scores, swings data, or linked games.</remarks>
/// <param name="webClient">Used web client instance.</param>
/// <param name="idFactory">An object that generates unique identifiers for entities managed by the data provider. Cannot be null.</param>
sealed internal class WebGamesDataProvider(IPelberiaClient webClient, IdFactory idFactory) : WebDataProviderBase<Game>(webClient, idFactory), IGameDataProvider
{
    #region IGameDataProvider interface

    /// <summary>
    /// The local data provider is not available for the web provider.
    /// </summary>
    /// <remarks>Accessing this property always throws <see cref="System.InvalidOperationException"/>.</remarks>
    IGameDataProvider IGameDataProvider.Local => throw new System.InvalidOperationException();

    /// <summary>
    /// Retrieving all games is not supported by the web provider.
    /// </summary>
    /// <remarks>Calling this method always throws <see cref="System.InvalidOperationException"/>.</remarks>
    /// <param name="cancellation">A token that can be used to cancel the asynchronous operation.</param>
    /// <returns>This method does not return.</returns>
    Task<IEnumerable<Game>> IGameDataProvider.GetAll(CancellationToken cancellation) => throw new System.InvalidOperationException();

    /// <summary>
    /// Asynchronously retrieves a game by its unique integer identifier.
    /// </summary>
    /// <param name="gameIid">The unique integer identifier of the game to retrieve.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation. The default is <see
    /// langword="default"/>.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the game with the specified
    /// identifier, or <see langword="null"/> if no game is found.</returns>
    public async Task<Game> GetByIid(uint gameIid, CancellationToken cancellation = default)
    {
        var game = await _webClient.Sport.Games.GetByIid(gameIid, cancellation);
        // A missing game is returned as a null result rather than throwing, which is why callers
        // must check for null.
        return game.Result!;
    }

    /// <summary>
    /// Retrieves games whose unique identifiers match the specified collection. The operation is asynchronous and
    /// returns matching games if any are found.
    /// </summary>
    /// <remarks>If the input collection is empty or contains no valid identifiers, an empty collection is
    /// returned. The operation does not guarantee the order of returned games.</remarks>
    /// <param name="ids">A collection of string identifiers corresponding to the games to retrieve.</param>
    /// <param name="cancellation">An optional cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>Returns a task that represents the asynchronous operation. The task result contains a collection of games
    /// matching the specified identifiers. If no matching games are found, an empty collection is returned.</returns>
    public override Task<IEnumerable<Game>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        => ids.IsEmpty() ? Task.FromResult(Enumerable.Empty<Game>()) : _webClient.GetAll((o) => _webClient.Sport.Games.Get(ids, o.Skip, o.Take, cancellation), null, null, cancellation);

    /// <summary>
    /// Retrieves games by their unique identifiers.
    /// </summary>
    /// <remarks>Ensure that the array contains valid game IDs.</remarks>
    /// <param name="gameIds">An array of game IDs to retrieve.</param>
    /// <param name="ignoreUserScopes">If set to true, the games are retrieved regardless of user scopes. If false, the operation is filtered by user scopes.</param>
    /// <param name="syncOffline">Not used by the web provider.</param>
    /// <param name="cancellation">Cancellation token.</param>
    /// <returns>An enumerable collection of games matching the specified IDs.</returns>
    public async Task<IEnumerable<Game>> GetByIds(string[] gameIds, bool ignoreUserScopes = false, bool? syncOffline = null, CancellationToken cancellation = default)
    {
        if (ignoreUserScopes)
        {
            // Returning early avoids starting any requests for an empty array.
            if (gameIds.IsEmpty()) return [];

            // One public request is made per identifier, all started at once; a 404 becomes a null
            // result instead of failing the whole batch.
            var tasks = gameIds.Select(gameId => _webClient.Sport.Games.GetPublic(gameId, cancellation).NullOn404()).ToArray();
            await Task.WhenAll(tasks);

            // Games that came back as 404 are dropped, so the result can be shorter than the input
            // and holds only games that exist.
            return tasks.Select(task => task.Result.Result).Where(game => game != null).ToArray()!;
        }
        else
        {
            // Without ignoring user scopes the lookup goes through the paged, scope-filtered
            // query, which returns only games visible to the current user.
            return await GetById(gameIds, cancellation);
        }
    }

    /// <summary>
    /// Gets games by team ID and, optionally, season ID and/or competition ID and/or date range.
    /// </summary>
    /// <param name="teamId">The team ID.</param>
    /// <param name="seasonId">Optional: Season ID to filter games.</param>
    /// <param name="competitionId">Optional: Competition ID to filter games.</param>
    /// <param name="start">Optional: Start date to filter games.</param>
    /// <param name="end">Optional: End date to filter games.</param>
    /// <param name="finalGames">Optional: If set to true, the operation will be filtered by final games only.</param>
    /// <param name="cancellation">Cancellation token.</param>
    public Task<IEnumerable<Game>> GetByTeam(string teamId, string seasonId = null, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, CancellationToken cancellation = default)
        => _webClient.GetAll((o) => _webClient.Sport.Games.GetByTeam(teamId, seasonId, competitionId, start, end, finalGames, o.Skip, o.Take, cancellation), null, null, cancellation);

    /// <summary>
    /// Gets games by current user's team and status.
    /// </summary>
    /// <param name="gameStatuses">A collection of game statuses to filter games.</param>
    /// <param name="cancellation">Cancellation token.</param>
    public Task<IEnumerable<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, CancellationToken cancellation = default)
        => _webClient.GetAll((o) => _webClient.Sport.Games.GetByCurrentUserTeamAndStatus(gameStatuses, o.Skip, o.Take, cancellation), null, null, cancellation);

    /// <summary>
    /// Asynchronously generates a report for baseball games that match the specified search expression.
    /// </summary>
    /// <remarks>This method does not retrieve games from the local database; it always queries remote
    /// servers via the web client. The returned collection contains all matching games, which may be limited by the
    /// search criteria.</remarks>
    /// <param name="expression">The search expression used to filter games for the report. Must not be null or empty.</param>
    /// <param name="seasonId">Not used by the web provider.</param>
    /// <param name="leagueId">Not used by the web provider.</param>
    /// <param name="teamId">Not used by the web provider.</param>
    /// <param name="loggingPhase">Not used by the web provider.</param>
    /// <param name="source">Used source.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a collection of baseball games
    /// that match the search criteria.</returns>
    public Task<IEnumerable<GameReport<BaseballGame>>> GetReport(string expression, string seasonId, string leagueId, string teamId, int[] loggingPhase, Source source, CancellationToken cancellation)
        => _webClient.GetAll((o) =>
        _webClient.Baseball.GameReports.StartedGames(
            expressions: [expression],
            source: source,
            skip: o.Skip,
            cancellationToken: cancellation), null, null, cancellation);

    /// <summary>
    /// Gets baseball game entities linked to the specified game.
    /// </summary>
    /// <param name="pelberiaGameId">The unique identifier of the game for which to retrieve linked baseball game entities. Cannot be null or
    /// empty.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a collection of baseball game
    /// entities linked to the specified game. The collection is empty if no entities are found.</returns>
    public async Task<IEnumerable<Game>> GetGamesLinkedToGame(string pelberiaGameId, CancellationToken cancellation = default)
        => (await _webClient.Sport.Games
            .GetByLinkedGame(pelberiaGameId, cancellationToken: cancellation)).Result;

    /// <summary>
    /// Searches for duplicate baseball games matching the specified criteria.
    /// </summary>
    /// <remarks>A game is considered a duplicate when it has a different identifier, the same start time and the same
    /// owner team as the specified game. Clients can cancel the operation using the provided cancellation token if it is no longer
    /// needed.</remarks>
    /// <param name="game">The game containing the search criteria for identifying duplicate entries. Cannot be null.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the search operation before it completes.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a collection of games that
    /// match the duplicate criteria. The collection may be empty if no matches are found.</returns>
    public async Task<IEnumerable<Game>> SearchForDuplicateGames(Game game, CancellationToken cancellation = default)
        // The games of the sport within a day either side of the game's start are searched; the
        // duplicate rule below picks the matches.
        => (await _webClient.GetAll((o) => _webClient.Sport.Games.Search(new SearchGamesParams(game.Sport?.Id, null, null, null, null, null, game.Utc.AddDays(-1), game.Utc.AddDays(1), null), o.Skip, o.Take, cancellation), null, null, cancellation))?
            .Where(g => g.Id != game.Id && g.Utc == game.Utc && g.Owner?.Team?.Id == game.Owner?.Team?.Id) ?? [];

    /// <summary>
    /// Retrieves a collection of games associated with the specified team, optionally filtered by season, date, or
    /// opponent.
    /// </summary>
    /// <param name="teamId">The unique identifier of the team for which to retrieve games. Cannot be null or empty.</param>
    /// <param name="seasonId">The unique identifier of the season to filter games by. If null, games are retrieved for all seasons.</param>
    /// <param name="date">The specific date to filter games. If null, games are not filtered by date.</param>
    /// <param name="opponentId">The unique identifier of the opponent team to filter games. If null, games are not filtered by opponent.</param>
    /// <param name="ignoreUserScopes">The flag to ignore user scopes when retrieving games. If true, all games are returned regardless of user permissions.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains a collection of games that match
    /// the specified criteria. The collection is empty if no games are found.</returns>
    public async Task<IEnumerable<Game>> GetByTeam(
        string teamId,
        string seasonId = null,
        DateTime? date = null,
        string opponentId = null,
        bool ignoreUserScopes = false,
        CancellationToken cancellation = default)
    {
        if (ignoreUserScopes)
        {
            // The public endpoint has no opponent filter, and passing the same date as start and
            // end limits results to that single day; a null date leaves the range open.
            var result = await _webClient.GetAll((o) => _webClient.Sport.Games
                .GetPublicByTeam(teamId, seasonId, competitionId: null, start: date, end: date, skip: o.Skip, take: o.Take, cancellationToken: cancellation), null, null, cancellation);

            if (!string.IsNullOrEmpty(opponentId))
            {
                // The opponent filter is applied on the client after every page has been fetched,
                // so all of the team's games are downloaded first. Either side may be the
                // opponent.
                result = result.Where(game => game.HomeTeam.Id == opponentId || game.AwayTeam.Id == opponentId);
            }

            return result;
        }
        else
        {
            // The scoped search is built only from the filters that were given; empty strings are
            // treated the same as null and add no constraint.
            var searchParams = new SearchGamesParams() { TeamIds = [teamId] };

            if (!string.IsNullOrEmpty(seasonId))
            {
                searchParams.SeasonIds = [seasonId];
            }

            if (!string.IsNullOrEmpty(opponentId))
            {
                searchParams.Team2Ids = [opponentId];
            }

            if (date.HasValue)
            {
                // Setting both ends of the range to the same date restricts the search to that
                // day.
                searchParams.BeginDate = date;
                searchParams.EndDate = date;
            }

            return await _webClient.GetAll((o) => _webClient.Sport.Games
                .Search(searchParams, o.Skip, o.Take, cancellation), null, null, cancellation);
        }
    }

    /// <summary>
    /// Asynchronously retrieves the logging phase and identifier for the specified game and logger.
    /// </summary>
    /// <param name="gameId">The unique identifier of the game to query.</param>
    /// <param name="loggerId">The unique identifier of the logger associated with the job.</param>
    /// <param name="preferredPhaseIfMultiple">The phase to pick when the logger has more than one job for the game.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the associated job type and its
    /// identifier, or no identifier if no such logging phase exists for the specified game and logger.</returns>
    private async Task<(JobType, string?)> GetLoggerPhaseInternal(string gameId, string loggerId, JobType preferredPhaseIfMultiple = JobType.Unknown, CancellationToken cancellation = default)
    {
        // The call takes no cancellation token, so the token given to Task.Run only prevents the
        // work from starting; once running, the request is not cancelled.
        var jobsResult = await Task.Run(() => _webClient.Operations.Jobs.GetByAssignee(loggerId, OfflineBaseballDataProvider.InternalLoggerJobTypes), cancellation);

        // Only jobs tied to this game count, and they are sorted by the numeric value of the job
        // type so that the fallback choice below is the same on every call regardless of the order
        // the service returns them in.
        var jobs = jobsResult?.Result?.Where(j => j.Game?.Id == gameId).OrderBy(j => (int)j.JobType).ToArray() ?? [];
        // With two or more jobs for the game, the one whose type equals the preferred phase wins,
        // else the lowest job type after the sort; a single job is returned whatever its type.
        // Example: types 3 and 1 with preferred 3 gives 3, with preferred None gives 1.
        var job = jobs.Length > 1 ? jobs.FirstOrDefault(j => j.JobType == preferredPhaseIfMultiple) ?? jobs[0] : jobs.FirstOrDefault();
        // When the logger has no job for this game the result is JobType.Unknown with a null
        // identifier, not an exception.
        return job != null ? (job.JobType, job.Id!) : (JobType.Unknown, null);
    }

    /// <summary>
    /// Retrieves the logging phase information for the specified game and logger, including whether simultaneous
    /// logging is enabled.
    /// </summary>
    /// <param name="gameId">The unique identifier of the game for which to retrieve logging phase information. Cannot be null or empty.</param>
    /// <param name="loggerId">The unique identifier of the logger whose phase information is requested. Cannot be null or empty.</param>
    /// <param name="preferredPhaseIfMultiple">The phase to pick when the logger has more than one job for the game.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A tuple containing the current logging phase, the associated logging session or entry identifier, and a flag
    /// indicating whether simultaneous logging is enabled.</returns>
    public async Task<(JobType jobType, string pelberiaGameId, bool hasPov)> GetLoggerPhase(string gameId, string loggerId, JobType preferredPhaseIfMultiple = JobType.Unknown, CancellationToken cancellation = default)
    {
        // Both requests are started before either is awaited so the job lookup and the workflow
        // flags load in parallel.
        var loggerPhaseTask = GetLoggerPhaseInternal(gameId, loggerId, preferredPhaseIfMultiple, cancellation);
        // As with the job lookup, the token only stops this work from being scheduled, not the
        // request once sent.
        var simultaneousLoggingTask = Task.Run(() => _webClient.Operations.GameTracker.GetGameTrackerWorkflowFlags(gameId), cancellation);

        // If either request fails, awaiting WhenAll rethrows that failure and no partial result is
        // returned.
        await Task.WhenAll(loggerPhaseTask, simultaneousLoggingTask);
        // The reads of Result here cannot block because both tasks have already completed. The
        // identifier is passed on as null when no job was found, despite the non-null tuple
        // element.
        return (loggerPhaseTask.Result.Item1, loggerPhaseTask.Result.Item2!, simultaneousLoggingTask.Result.Result.SimultaneousLogging);
    }

    /// <summary>
    /// Asynchronously searches for baseball games that match the specified search expressions.
    /// </summary>
    /// <param name="expressions">A collection of search expressions used to filter baseball games. Each expression specifies criteria for
    /// matching games. Cannot be null or empty.</param>
    /// <param name="source">The source from which to retrieve baseball games. Determines where the search is performed.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous search operation.</param>
    /// <returns>A task that represents the asynchronous search operation. The task result contains a collection of baseball
    /// games that match the search criteria. The collection is empty if no games are found.</returns>
    public async Task<IEnumerable<BaseballGame>> Search(IEnumerable<string> expressions, Source source, CancellationToken cancellation = default)
    {
        // An empty expression list returns nothing without contacting the service.
        if (expressions.IsEmpty()) return [];

        // The expression list is rebuilt on every page request, so a lazy sequence is enumerated
        // again for each page.
        var report = await _webClient.GetAll((v) => _webClient.Baseball.PitchGameReports.GenerateReport(expressions.ToList(), source,        v.Skip, v.Take, cancellation), null, null, cancellation);
        // Each report entry is reduced to its game, discarding the other report data.
        return report.Select(r => r.Item);
    }

    /// <summary>
    /// Asynchronously retrieves the box score for a specified baseball game.
    /// </summary>
    /// <remarks>The method attempts to retrieve the box score from the specified source. If the request fails with a
    /// status code
    /// 409 (Conflict), the method returns null.</remarks>
    /// <param name="gameId">The unique identifier of the game for which to retrieve the box score. Cannot be null or empty.</param>
    /// <param name="source">The data source from which to retrieve the box score.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the <see
    /// cref="BaseballBoxscore"/> for the specified game, or null if the box score is not available due to a conflict
    /// (HTTP 409).</returns>
    public async Task<BaseballBoxscore> GetBoxscore(string gameId, Source source, CancellationToken cancellation = default)
    {
        try
        {
            // A 409 from this endpoint is treated as "box score not available"; any other HTTP
            // failure propagates to the caller.
            var response = await _webClient.Baseball.Boxscores.GetByGame(gameId, source, cancellation);
            return response.Result;
        }
        catch (HttpRequestException e) when (e.Is409()) //WebServices is returning this status when Boxscore is not available. Using Conflict as valid code is bad.
        {
            return null;
        }
    }

    /// <summary>
    /// Asynchronously retrieves the swings data for a specified game, if available.
    /// </summary>
    /// <param name="gameId">The unique identifier of the game for which to retrieve swings data. Cannot be null or empty.</param>
    /// <param name="cancellation">A cancellation token that can be used to cancel the asynchronous operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the swings data for the specified
    /// game, or null if the data is not available.</returns>
    public async Task<string> Get643ChartsData(string gameId, CancellationToken cancellation = default)
    {
        try
        {
            // As with the box score, only a 409 is turned into a null result; other failures are
            // rethrown.
            var response = await _webClient.Operations.BaseballGameDataCommands.Get643ChartsData(gameId, cancellation);
            return response.Result;
        }
        catch (HttpRequestException e) when (e.Is409()) //WebServices is returning this status when Swings.db file is not available. Using Conflict as valid code is bad.
        {
            // The swings data is not available for the specified game.
            return null;
        }
    }

    /// <summary>
    /// Persists new games to the underlying data source.
    /// </summary>
    /// <param name="games">A collection of game objects to be persisted. Each object must contain the data to be saved.</param>
    /// <returns>A response containing a collection of unique identifiers for the persisted games, in the order they were
    /// provided.</returns>
    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<Game> games)
        => _webClient.Sport.Games.Create(games);

    /// <summary>
    /// Updates one or more game records in the database with the specified values.
    /// </summary>
    /// <param name="games">A collection of game objects to be updated. Each object must contain the updated information for an existing
    /// game.</param>
    /// <returns>A response describing the result of the update.</returns>
    protected override Task<Response> UpdateCore(IEnumerable<Game> games)
    {
        // The sequence is materialised once so that counting and reading the first element do not
        // enumerate it twice.
        var data = games.ToArray();
        // A single game goes through the single-item update call and any other count, including
        // zero, through the batch call.
        return data.Count() == 1 ? _webClient.Sport.Games.Update(data.First()) : _webClient.Sport.Games.Update(data);
    }

    /// <summary>
    /// Deletes games with the specified unique identifiers from the data store.
    /// </summary>
    /// <param name="gameIds">A collection of unique identifiers for the games to be deleted. Cannot be null or contain null values.</param>
    public Task DeleteById(IEnumerable<string> gameIds, bool cleanChangesStore)
    {
        // An empty list finishes immediately without a service call. The cleanChangesStore flag
        // has no effect in this provider.
        if (gameIds.IsEmpty()) return Task.CompletedTask;
        return _webClient.Sport.Games.Delete(gameIds);
    }

    #endregion IGameDataProvider interface

    #region IGameRestoreDataProvider

    /// <summary>
    /// Restores the specified games that were previous deleted.
    /// </summary>
    /// <param name="gameIds">A collection of game identifiers representing the games to undelete. Cannot be null.</param>
    public Task Undelete(IEnumerable<string> gameIds)
    {
        // An empty list finishes immediately without a service call.
        if (gameIds.IsEmpty()) return Task.CompletedTask;
        return _webClient.Sport.Games.Restore(gameIds);
    }

    #endregion IGameRestoreDataProvider
}
