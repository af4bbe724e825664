/*
 * Serves games through the same web/local base class, with each game acting as its own aggregate
 * root. Most queries pass a false condition and no callback. GetByIds can refresh the permanent
 * game store depending on its syncOffline flag. The first GetByTeam overload and
 * GetByCurrentUserTeamAndStatus pass a true condition instead. GetReport adjusts UTC dates only
 * when offline. Deletes map each game id to itself as its single child.
 * IsCreatedOfflineInSameSession answers only while offline.
 */
using Pelberia.Baseball.Model;
using Pelberia.Common;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Operations;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Baseball.Data.Provider;

public class GamesDataProvider : AggRootChildDataProviderBase<Game, IGameDataProvider>, IGameDataProvider
{
    /// <summary>
    /// Permanent game store, written only by the GetByIds callback.
    /// </summary>
    private readonly IPermanentStore<Game> _store;
    /// <summary>
    /// Used only by GetReport to adjust dates on offline results.
    /// </summary>
    private readonly ITimeZonesProvider _timeZonesProvider;

    protected internal GamesDataProvider(IOfflineSupportDataProviderContext context,
        IGameDataProvider webGames,
        IGameDataProvider localGames,
        IPermanentStore<Game> store,
        IChangesStore<Game> changesStore,
        ITimeZonesProvider timeZonesProvider) : base(context, webGames, localGames, changesStore)
    {
        _store = store;
        _timeZonesProvider = timeZonesProvider;
    }

    /// <summary>
    /// The new modifier hides the base Web member and re-exposes it publicly, typed as
    /// IGameDataProvider.
    /// </summary>
    public new IGameDataProvider Web => base.Web;

    /// <summary>
    /// A game is its own parent, so the root id is the game's own id.
    /// </summary>
    protected override (string, AggregateRootType) GetParentId(Game child)
        => (child.Id, AggregateRootType.Game);

    /// <summary>
    /// Returns true whatever the root id, root type or operations are.
    /// </summary>
    protected override bool ShouldSave(string rootId, AggregateRootType rootType, IEnumerable<ChangeType> operations) => true;

    public Task<IEnumerable<Game>> GetAll(CancellationToken cancellation = default)
        => Query(p => p.GetAll(cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetAll));

    public Task<Game> GetByIid(uint gameIid, CancellationToken cancellation = default)
        => Query(p => p.GetByIid(gameIid, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetByIid));

    public Task<IEnumerable<Game>> GetByIds(string[] gameIds, bool ignoreUserScopes = false, bool? syncOffline = null, CancellationToken cancellation = default)
        => Query(p => p.GetByIds(gameIds, ignoreUserScopes, syncOffline, cancellation),
            () => _context.AllGamesSyncedToOffline(gameIds),
            async webGames =>
            {
                // When syncOffline is true, every returned game is stored. When it is null, only
                // games the context marks for sync are stored. When it is false, nothing is
                // stored.
                if (syncOffline == true)
                    await _store.RefreshAsync(webGames);
                else if (syncOffline == null)
                    await _store.RefreshAsync(webGames.Where(game => _context.ShoudSyncToOffline(game.Id, AggregateRootType.Game)));
            },
            cancellation,
            nameof(GetByIds));

    public Task<IEnumerable<Game>> GetByTeam(string teamId, string seasonId = null, string competitionId = null, DateTime? start = null, DateTime? end = null, bool? finalGames = null, CancellationToken cancellation = default)
        => Query(p => p.GetByTeam(teamId, seasonId, competitionId, start, end, finalGames, cancellation),
            () => true,
            null,
            cancellation,
            nameof(GetByTeam));

    public Task<IEnumerable<Game>> GetByCurrentUserTeamAndStatus(IEnumerable<GameStatus> gameStatuses, CancellationToken cancellation = default)
        => Query(p => p.GetByCurrentUserTeamAndStatus(gameStatuses, cancellation),
            () => true,
            null,
            cancellation,
            nameof(GetByCurrentUserTeamAndStatus));

    public async Task<IEnumerable<GameReport<BaseballGame>>> GetReport(string expression, string seasonId, string leagueId, string teamId, int[] loggingPhase, Source source, CancellationToken cancellation)
    {
        var result = await Query(
            p => p.GetReport(expression, seasonId, leagueId, teamId, loggingPhase, source, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetReport));
        // UTC dates are updated only on the offline path; online results are returned as they came
        // from Query.
        if (IsOffline)
        {
            // Passes the Item of each report row, so the games inside the report entries are the
            // ones updated.
            _timeZonesProvider.UpdateUtcDates(result.Select(r => r.Item));
        }
        return result;
    }

    public Task<IEnumerable<Game>> GetGamesLinkedToGame(string pelberiaGameId, CancellationToken cancellation = default)
        => Query(p => p.GetGamesLinkedToGame(pelberiaGameId, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetGamesLinkedToGame));

    public Task<IEnumerable<Game>> SearchForDuplicateGames(Game game, CancellationToken cancellation = default)
           => Query(p => p.SearchForDuplicateGames(game, cancellation),
            () => false,
            null,
            cancellation,
            nameof(SearchForDuplicateGames));

    public Task<IEnumerable<Game>> GetByTeam(string teamId, string seasonId = null, DateTime? date = null, string opponentId = null, bool ignoreUserScopes = false, CancellationToken cancellation = default)
        => Query(p => p.GetByTeam(teamId, seasonId, date, opponentId, ignoreUserScopes, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetByTeam));

    public Task<(JobType jobType, string pelberiaGameId, bool hasPov)> GetLoggerPhase(string gameId, string loggerId, JobType preferedPhaseIfMultiple = JobType.Unknown, CancellationToken cancellation = default)
        => Query(p => p.GetLoggerPhase(gameId, loggerId, preferedPhaseIfMultiple, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetLoggerPhase));

    public Task<IEnumerable<BaseballGame>> Search(IEnumerable<string> expressions, Source source, CancellationToken cancellation = default)
        => Query(p => p.Search(expressions, source, cancellation),
            () => false,
            null,
            cancellation,
            nameof(Search));

    public Task<BaseballBoxscore> GetBoxscore(string gameId, Source source, CancellationToken cancellation = default)
        => Query(p => p.GetBoxscore(gameId, source, cancellation),
            () => false,
            null,
            cancellation,
            nameof(GetBoxscore));

    public Task<string> Get643ChartsData(string gameId, CancellationToken cancellation = default)
        => Query(p => p.Get643ChartsData(gameId, cancellation),
            () => false,
            null,
            cancellation,
            nameof(Get643ChartsData));

    /// <summary>
    /// Both providers receive the same games through the base Insert.
    /// </summary>
    public virtual Task Insert(IEnumerable<Game> games) => Insert(games, Web.Insert, Local.Insert);

    public virtual Task Update(IEnumerable<Game> games) => Update(games, Web.Update, Local.Update);

    /// <summary>
    /// Maps each id to itself under a Game key; ["g1","g2"] becomes {(g1, Game): [g1], (g2, Game):
    /// [g2]}. The web delete is called with false and the local delete with true.
    /// </summary>
    public virtual Task DeleteById(IEnumerable<string> gameIds, bool cleanChangesStore) => Delete(gameIds.ToDictionary(gameId => (gameId, AggregateRootType.Game),
        gameId => new[] { gameId }.AsEnumerable()), x => Web.DeleteById(x, false), x => Local.DeleteById(x, true));

    /// <summary>
    /// Undelete goes to the web provider only.
    /// </summary>
    public Task Undelete(IEnumerable<string> gameIds) => ExecuteOnlineOnly(() => Web.Undelete(gameIds), nameof(Undelete));

    /// <summary>
    /// Answers only while offline, by asking the local provider.
    /// </summary>
    public bool IsCreatedOfflineInSameSession(string gameId)
    {
        if (IsOffline)
        {
            return Local.IsCreatedOfflineInSameSession(gameId);
        }
        // Reached whenever the provider is online, so callers must check the offline state before
        // calling.
        throw new InvalidOperationException();
    }
}
