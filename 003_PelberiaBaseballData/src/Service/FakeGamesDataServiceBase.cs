/*
 * Serves baseball games from bundled fake data: a game id or abbreviation is resolved to a numeric
 * index, the matching fake record is mapped to a BatballGame contract, and ModelBuilder turns that
 * into a game model. GetGameWithoutDetails is the shared starting point. LoadGameWithDetails then
 * runs the subclass's LoadGameDetails, while LoadGameWithPlayers adds the line score and then
 * players and umpires through LoadGamePlayers. Loading calls first wait for Delay to imitate
 * latency, and team, export and connection queries return fixed empty or true results.
 */
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Common;

namespace Pelberia.Baseball.Data.Service;

/// <summary>
/// Contains simple game and player _fake_ database queries for development and testing purpose.
/// </summary>
public abstract class FakeGamesDataServiceBase : IGamesDataServiceBase
{
    /// <summary>
    /// One shared mapper instance that every loading method here uses to turn fake records into
    /// data contracts.
    /// </summary>
    protected readonly Mapper.DataMapper DataMapper = Mapper.DataMapper.Instance;

    /// <summary>
    /// Simulated latency awaited at the start of each loading call; it is zero by default, so there
    /// is no wait unless a derived class sets it.
    /// </summary>
    protected TimeSpan Delay { get; set; } = TimeSpan.FromSeconds(0);

    /// <summary>
    /// Fills in details on a game that has already been built; LoadGameWithDetails calls it right
    /// after GetGameWithoutDetails.
    /// </summary>
    public abstract Task LoadGameDetails(bool ignoreUserScopes, Model.Games.Game game,
        Model.DataSourceType source,
        IEnumerable<Model.DataSourceType>? additionalDataSourcesToLoad = null,
        bool includeTrackManFields = true, CancellationToken cancellationToken = default);

    public virtual async Task<Model.Games.Game?> GetGameWithoutDetails(string gameId, CancellationToken cancellationToken = default)
    {
        await Task.Delay(Delay, cancellationToken);
        // Catches a cancel that arrives after the delay has ended, before any fake data is read.
        cancellationToken.ThrowIfCancellationRequested();

        var gameIndex = GetResourceIndex(gameId);

        var response = Fake.FakeDataLoader.GetGame(gameIndex);
        // Mapping to BatballGame lets the common ModelBuilder turn the fake record into a game
        // model.
        var dbGame = DataMapper.Map<DataContracts.Baseball.BatballGame>(response);

        return ModelBuilder.BuildGame(dbGame, new TimeZonesProvider());
    }

    /// <summary>
    /// Ignores every filter and returns an empty sequence.
    /// </summary>
    public virtual Task<IEnumerable<Model.Games.Game>> GetGamesByTeam(string teamId, bool isBaseball,
       string? seasonId = null, DateTime? date = null, string? opponentId = null,
       bool ignoreUserScopes = false, CancellationToken cancellation = default)
        => Task.FromResult(Enumerable.Empty<Model.Games.Game>());

    public async Task<Model.Games.Game> LoadGameWithDetails(bool ignoreUserScopes, string gameId, Model.DataSourceType dataSource,
        IEnumerable<Model.DataSourceType>? additionalDataSourcesToLoad = null, bool isLogger = true,
        bool includeTrackManFields = true, CancellationToken cancellationToken = default)
    {
        // GetGameWithoutDetails waits for Delay again, so the total wait is twice Delay; with
        // Delay at 1 second, details start loading after about 2 seconds.
        await Task.Delay(Delay, cancellationToken);

        var game = await GetGameWithoutDetails(gameId, cancellationToken);
        await LoadGameDetails(ignoreUserScopes, game!, dataSource, additionalDataSourcesToLoad, includeTrackManFields,
            cancellationToken);
        return game!;
    }

    public async Task<Model.Games.Game> LoadGameWithPlayers(bool ignoreUserScopes, string gameId, CancellationToken cancellationToken = default)
    {
        CommonContract.RequiresArgumentNotNull(gameId, nameof(gameId));

        await Task.Delay(Delay);

        var gameIndex = GetResourceIndex(gameId);
        var rGame = Fake.FakeDataLoader.GetGame(gameIndex);
        var dbGame = DataMapper.Map<DataContracts.Baseball.BatballGame>(rGame);
        var game = ModelBuilder.BuildGame(dbGame, new TimeZonesProvider());
        ModelBuilder.BuildLineScore(game, dbGame.LineScore);
        // Players are looked up again from game.Id, so the id set by BuildGame must resolve back
        // to the same index.
        await LoadGamePlayers(ignoreUserScopes, game, cancellationToken);
        return game;
    }

    public async Task LoadGamePlayers(bool ignoreUserScopes, Model.Games.Game game, CancellationToken cancellationToken = default)
    {
        CommonContract.RequiresArgumentNotNull(game != null, nameof(game));

        await Task.Delay(Delay, cancellationToken);

        var gameIndex = GetResourceIndex(game.Id);

        var players = Fake.FakeDataLoader.GetGamePlayers(gameIndex)
            ?.Select(DataMapper.Map<DataContracts.Sport.BatballGamePlayer>);
        var umpires = Fake.FakeDataLoader.GetGameUmpires(gameIndex)
            ?.Select(DataMapper.Map<DataContracts.Sport.BaseballGameUmpire>);

        var playersBuilder = new GamePlayersBuilder(game, Model.DataSourceType.Localdb, players, umpires);

        playersBuilder.TryToBuildGamePlayers();
        playersBuilder.TryToBuildGameUmpires();
    }

    public Task<DataContracts.Baseball.BatballGame> LoadGame(string gameId, Model.Games.Game? game, CancellationToken cancellationToken)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Throws if the resolved Iid can't be converted to an int.
    /// </summary>
    public static int GetResourceIndex(string gameIdOrAbbr) =>
        Convert.ToInt32(GamesDataServiceBase.GetGameIdByIdOrAbbr(gameIdOrAbbr).Iid);

    public Task<(string JsonData, int EventCount)> ExportGameEventsAsJson(string baseUrl, Model.Games.Game game, string accessToken, CancellationToken cancellation = default)
        => Task.FromResult((string.Empty, 0));

    public Task<IEnumerable<DataContracts.IEventEntity>> GetGameEventsForCsvExport(Model.Games.Game game, CancellationToken cancellation = default)
        => Task.FromResult(Enumerable.Empty<DataContracts.IEventEntity>());

    public Task<bool> CheckConnection() => Task.FromResult(true);
}
