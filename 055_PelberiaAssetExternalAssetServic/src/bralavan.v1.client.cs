/*
 * Declares an HTTP client contract that Refit implements at runtime: each method becomes a GET,
 * POST or PUT whose route placeholders are filled from a parameter or a request object's property,
 * and whose response is deserialized into the return type.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;

namespace Pelberia.Asset.ExternalAssetService.Client
{
    [Headers("Authorization: Bearer")]
    public interface IBralavanApi
    {
        /// <summary>
        /// A request object that fills no route placeholder on a GET is sent as query-string
        /// parameters built from its properties.
        /// </summary>
        [Get("/api/v1/bralavan/arenas")]
        Task<List<Arena>> GetArenas(GetArenasRequest request, CancellationToken token = default);
        
        [Get("/api/v1/bralavan/games")]
        Task<List<Game>> GetGames(GetGamesRequest request, CancellationToken token = default);
        
        [Get("/api/v1/bralavan/games/{gameId}")]
        Task<GameDetail> GetGame(long gameId, CancellationToken token = default);

        /// <summary>
        /// Route segment is read from the request's GameId property rather than a separate
        /// argument.
        /// </summary>
        [Get("/api/v1/bralavan/games/{request.GameId}")]
        Task<GameDetail> GetGame(GetGameDetailRequest request, CancellationToken token = default);

        [Get("/api/v1/bralavan/games/{gameId}/asset")]
        Task<GameAsset> GetGameAsset(long gameId, CancellationToken token = default);

        /// <summary>
        /// On POST the request object is serialized as the body.
        /// </summary>
        [Post("/api/v1/bralavan/games")]
        Task<GameDetail> CreateGame(CreateGameRequest request, CancellationToken token = default);

        /// <summary>
        /// The result has no body; the task completes once the server responds.
        /// </summary>
        [Put("/api/v1/bralavan/games/{request.GameId}")]
        Task UpdateGame(UpdateGameRequest request, CancellationToken token = default);
        
        [Get("/api/v1/bralavan/can-schedule-season/{request.ArenaId}")]
        Task<List<CanScheduleSeason>> GetCanScheduleSeason(GetCanScheduleSeasonRequest request,
            CancellationToken token = default);
    }
}
