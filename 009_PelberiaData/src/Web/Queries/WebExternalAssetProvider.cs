using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Web.Queries;

/// <summary>
///     Provides external asset queries from various external sources.
/// </summary>
public class WebExternalAssetProvider(Func<CancellationToken, IEditorExternalAssetClientFactory> clientFactory) : IDataExternalAssetProvider
{
    /// <summary>
    ///     Retrieves a list of arenas based on the provided request criteria.
    /// </summary>
    /// <param name="request">The request object containing the criteria for retrieving arenas.</param>
    /// <param name="cancellation">Cancellation token to stop the operation.</param>
    /// <returns>A task representing the asynchronous operation, with a list of <see cref="Arena" /> as the result.</returns>
    public Task<List<Arena>> GetArenas(GetArenasRequest request, CancellationToken cancellation = default)
    {
        // A new client is created from the factory on every call; the caller's token is passed
        // through unchanged, with no ctsFactory wrapping and no response check here.
        return clientFactory(cancellation).Create().GetArenas(request, cancellation);
    }

    /// <summary>
    ///     Asynchronously retrieves a list of games based on the specified request.
    /// </summary>
    /// <param name="request">The request object containing the parameters for retrieving games.</param>
    /// <param name="cancellation">Optional cancellation token to cancel the operation if needed.</param>
    /// <returns>A task representing the asynchronous operation, with a result of a list of game entities.</returns>
    public Task<List<Game>> GetGames(GetGamesRequest request, CancellationToken cancellation = default)
    {
        // Same pattern as GetArenas: a new client per call, with any failure surfacing from the
        // client itself.
        return clientFactory(cancellation).Create().GetGames(request, cancellation);
    }

    /// <summary>
    ///     Retrieves the details of a game by its unique identifier.
    /// </summary>
    /// <param name="gameId">The unique identifier of the game to retrieve.</param>
    /// <param name="cancellation">Optional cancellation token to cancel the operation.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the <see cref="Game" /> detail.</returns>
    public Task<GameDetail> GetGame(long gameId, CancellationToken cancellation = default)
    {
        // The game id is a long, so it goes straight to the client without conversion.
        return clientFactory(cancellation).Create().GetGame(gameId, cancellation);
    }

    /// <summary>
    ///     Retrieves a list of Arenas that are available for scheduling based on the provided request criteria.
    /// </summary>
    /// <param name="request">The request object containing the criteria for retrieving arenas.</param>
    /// <param name="cancellation">Optional cancellation token to cancel the operation if needed.</param>
    /// <returns>
    ///     A list of CanScheduleSeason indicating whether the arena can be scheduled or not, based on the given
    ///     request criteria.
    /// </returns>
    public Task<List<CanScheduleSeason>> GetCanScheduleSeason(GetCanScheduleSeasonRequest request, CancellationToken cancellation = default)
    {
        // Each entry returned says whether its arena can be scheduled, per the request criteria.
        return clientFactory(cancellation).Create().GetCanScheduleSeason(request, cancellation);
    }

    /// <summary>
    ///     Retrieves a game asset based on the specified game ID.
    /// </summary>
    /// <param name="gameId">The ID of the game.</param>
    /// <param name="cancellation">Optional cancellation token.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the game asset.</returns>
    public Task<GameAsset> GetGameAsset(long gameId, CancellationToken cancellation = default)
    {
        // Like the other queries here, this builds a client per call and returns the client's task
        // directly.
        return clientFactory(cancellation).Create().GetGameAsset(gameId, cancellation);
    }
}
