using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Service;

/// <summary>
/// Games can load header only, with details, or with players.
/// </summary>
public interface IGamesDataServiceBase
{
    /// <summary>
    /// Gets a single game (header only) without details
    /// The method will check if the game is scoped by the user
    /// </summary>
    Task<Game> GetGameWithoutDetails(string gameId, CancellationToken cancellation = default);

    /// When not passing the seasonId, load games for all seaons in the current sport
    Task<IEnumerable<Game>> GetGamesByTeam(String teamId, Boolean isBaseball, String seasonId = null, DateTime? date = null, String opponentId = null, Boolean ignoreUserScopes = false, CancellationToken cancellation = default);

    /// <summary>
    /// ignoreUserScopes true skips the user scope check; game is filled in place rather than
    /// returned.
    /// </summary>
    Task LoadGameDetails(Boolean ignoreUserScopes, Game game, DataSourceType source, IEnumerable<DataSourceType> additionalDataSourcesToLoad = null, Boolean includeTrackManFields = true, CancellationToken cancellation = default);
    
    Task<Game> LoadGameWithDetails(Boolean ignoreUserScopes, string gameId, DataSourceType dataSource, IEnumerable<DataSourceType> additionalDataSourcesToLoad = null, bool isLogger = true, Boolean includeTrackManFields = true, CancellationToken cancellation = default);

    /// <summary>
    /// Loads a game with its players; ignoreUserScopes true skips the scope check.
    /// </summary>
    Task<Game> LoadGameWithPlayers(Boolean ignoreUserScopes, string gameId, CancellationToken cancellation = default);

    Task LoadGamePlayers(Boolean ignoreUserScopes, Game game, CancellationToken cancellation = default);

    Task<BatballGame> LoadGame(string gameId, Game game, CancellationToken cancellation = default);

    /// <summary>
    /// Returns a string and a count; the export is sent to baseUrl using accessToken.
    /// </summary>
    Task<(String JsonData, Int32 EventCount)> ExportGameEventsAsJson(String baseUrl, Game game, String accessToken, CancellationToken cancellation = default);
    
    /// <summary>
    /// Returns event entities for the caller to write as CSV.
    /// </summary>
    Task<IEnumerable<IEventEntity>> GetGameEventsForCsvExport(Game game, CancellationToken cancellation = default);
}
