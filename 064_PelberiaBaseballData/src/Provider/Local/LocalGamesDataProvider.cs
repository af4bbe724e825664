/*
 * Answers game queries for offline use by filtering the local permanent store. Most query methods
 * follow the same steps: query the store, pass the result to the time-zone provider's
 * UpdateUtcDates, then return it. GetReport skips the date step and wraps each game in a report
 * instead. Interface members with no local data return an empty set, an empty string, a null
 * boxscore or Unknown defaults, and duplicate search throws NotSupportedException. DeleteById
 * removes games and can also drop their pending changes.
 */
using LanvaLix.Sport.Baseball;
using Pelberia.Common;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Operations;
using LanvaLix.Sport;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalGamesDataProvider(

    IPermanentStore<Game> store,
    IChangesStore<Game> changeStore,
    IdFactory idFactory,
    ITimeZonesProvider timeZoneProvider) : LocalDataProviderBase<Game>(store, changeStore, idFactory), IGameDataProvider
{
    /// <summary>
    /// Applied to the result of every store query here except in GetReport, so returned games have
    /// their UTC dates updated.
    /// </summary>
    private readonly ITimeZonesProvider _timeZoneProvider = timeZoneProvider;

    /// <summary>
    /// Asking this provider for its local counterpart yields the provider itself.
    /// </summary>
    IGameDataProvider IGameDataProvider.Local => this;

    public async Task<IEnumerable<Game>> GetAll(CancellationToken cancellation = default)
    {
        var result = await _store.QueryAsync(null, cancellation);
		_timeZoneProvider.UpdateUtcDates(result);
		return result;
    }

    public async Task<Game?> GetByIid(uint gameIid, CancellationToken cancellation = default)
    {
        var result = await _store
            .QueryAsync(g => g.Iid == gameIid, cancellation);

		_timeZoneProvider.UpdateUtcDates(result);
		// Dates are updated on the whole result before the first match is taken, and the method
		// returns null when no game has that Iid.
		return result.FirstOrDefault();
	}

    public async Task<IEnumerable<Game>> GetByIds(string[] gameIds, bool ignoreUserScopes = false,
        bool? syncOffline = null, CancellationToken cancellation = default)
    {
        // An empty id array returns an empty result without querying.
        if (gameIds.IsEmpty())
            return [];

		var result = await _store.QueryAsync(g => gameIds.Contains(g.Id), cancellation);
		_timeZoneProvider.UpdateUtcDates(result);
		return result;
	}

    public async Task<IEnumerable<Game>> GetByTeam(string teamId, string? seasonId = null, string? competitionId = null, DateTime? start = null, DateTime? end = null,
        bool? finalGames = null, CancellationToken cancellation = default)
	{
		// Each optional filter applies only when its argument is non-null, and both start and end
		// are inclusive. finalGames true keeps only Final or CompletedEarly games, while false or
		// null keeps every status. For example, start and end both set to the same value keep only
		// games whose Date equals it exactly.
		var result = await _store.QueryAsync(g =>
			(g.AwayTeam.Id == teamId || g.HomeTeam.Id == teamId)
			&& (seasonId == null || g.Season.Id == seasonId)
			&& (competitionId == null || g.Competition.Id == competitionId)
			&& (start == null || g.Date >= start)
			&& (end == null || g.Date <= end)
			&& (finalGames == null || !finalGames.Value || (
				finalGames.Value && (g.Status == GameStatus.Final || g.Status == GameStatus.CompletedEarly)
				))
			, cancellation);

		_timeZoneProvider.UpdateUtcDates(result);
		return result;
	}

    public async Task<IEnumerable<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, CancellationToken cancellation = default)
    {
        // An empty status list returns an empty result without querying.
        if (gameStatuses.IsEmpty())
            return Enumerable.Empty<Game>();

		var result =  await _store.QueryAsync(g => gameStatuses.Contains(g.Status), cancellation);
		_timeZoneProvider.UpdateUtcDates(result);
		return result;
	}

    public async Task<IEnumerable<GameReport<BaseballGame>>> GetReport(string expression, string seasonId, string leagueId,
        string teamId, int[] loggingPhase, Source source, CancellationToken cancellation)
    {
        // Cancellation is checked before the query starts, as well as being passed into it.
        cancellation.ThrowIfCancellationRequested();
        IEnumerable<Game> games = await _store.QueryAsync(
            g => g.Season.Id == seasonId
                 && g.League.Id == leagueId
                 && (g.AwayTeam.Id == teamId || g.HomeTeam.Id == teamId),
            cancellation);

        // Phase filtering runs in memory after the store query, comparing each game's Phase as an
        // int against loggingPhase.
        var filteredGames = games.Where(g => loggingPhase.Contains((int)g.Phase));
        // Every report shares this one ReportId with Idd 1. Item uses an as cast, so a game that
        // is not a BaseballGame yields a null Item.
        var reportId = new ReportId { Idd = 1U };
        return filteredGames.Select(g => new GameReport<BaseballGame>
        {
            id = reportId,
            Item = g as BaseballGame,
        });
    }

    public async Task<IEnumerable<Game>> GetGamesLinkedToGame(string pelberiaGameId, CancellationToken cancellation = default)
    {
        cancellation.ThrowIfCancellationRequested();
        // Games with no LinkedGame are excluded before their id is read.
        var result = await _store.QueryAsync(g => g.LinkedGame != null && g.LinkedGame.Id == pelberiaGameId, cancellation);
		_timeZoneProvider.UpdateUtcDates(result);
		return result;
	}

    public Task<IEnumerable<Game>> SearchForDuplicateGames(Game game, CancellationToken cancellation = default)
    {
        // Throws NotSupportedException on every call.
        throw new NotSupportedException();
    }

    public async Task<IEnumerable<Game>> GetByTeam(string teamId, string? seasonId = null, DateTime? date = null, string? opponentId = null,
        bool ignoreUserScopes = false, CancellationToken cancellation = default)
    {
        // The date is passed as both start and end, so only games at exactly that DateTime match,
        // and a null date applies no date filter. The competition and final-status filters stay
        // off.
        var result = await GetByTeam(teamId, seasonId, null, date, date, cancellation: cancellation);

        if (!string.IsNullOrEmpty(opponentId))
        {
            // Opponent filtering runs in memory and matches either side, so a null or empty
            // opponentId keeps all of the team's games.
            result = result.Where(game => game.AwayTeam.Id == opponentId || game.HomeTeam.Id == opponentId);
        }

		_timeZoneProvider.UpdateUtcDates(result);
		return result;
	}

    Task<(JobType jobType, string pelberiaGameId, bool hasPov)> IGameDataProvider.GetLoggerPhase(string gameId, string loggerId,
        JobType preferedPhaseIfMultiple, CancellationToken cancellation)
    {
        // Offline there is no logger phase, so callers get Unknown, an empty name and not timed.
        return Task.FromResult<(JobType phase, string phaseName, bool isTimed)>((JobType.Unknown, string.Empty, false));
    }

    Task<IEnumerable<BaseballGame>> IGameDataProvider.Search(IEnumerable<string> expressions, Source source, CancellationToken cancellation)
    {
        // Returns an empty set whatever the expressions or source.
        return Task.FromResult(Enumerable.Empty<BaseballGame>());
    }

    Task<BaseballBoxscore> IGameDataProvider.GetBoxscore(string gameId, Source source, CancellationToken cancellation)
    {
        // Returns a completed task whose result is null.
        return Task.FromResult((BaseballBoxscore)null!);
    }

    /// <summary>
    /// Returns an empty string for any game.
    /// </summary>
    Task<string> IGameDataProvider.Get643ChartsData(string gameId, CancellationToken cancellation)
    {
        return Task.FromResult(string.Empty);
    }
    #region Offline only

    public Task DeleteById(IEnumerable<string> gameIds, bool cleanChangesStore)
    {
        // An empty id list does nothing, including to the change store.
        if (gameIds.IsEmpty())
            return Task.CompletedTask;

        _store.Remove(gameIds);

        if (cleanChangesStore)
        {
            // A change is dropped when either its carried entity's id or its ChangedEntityId is in
            // the list, so changes with no Entity are still matched by ChangedEntityId.
            _changeStore.DropChanges(c => (c.Entity != null && gameIds.Contains(c.Entity.Id)) || gameIds.Contains(c.ChangedEntityId));
        }
        return Task.CompletedTask;
    }
    #endregion
}
