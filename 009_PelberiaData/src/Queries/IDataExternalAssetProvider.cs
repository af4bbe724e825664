/*
 * Asynchronous queries over the external asset service model types: arenas, games and schedulable
 * seasons are listed through request objects, while one game's detail or asset is fetched by its
 * long id.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;

namespace Pelberia.Data.Queries;

public interface IDataExternalAssetProvider
{
  Task<List<Arena>> GetArenas(GetArenasRequest request, CancellationToken cancellation = default);
  Task<List<Game>> GetGames(GetGamesRequest request, CancellationToken cancellation = default);
  Task<GameDetail> GetGame(long gameId, CancellationToken cancellation = default);
  Task<List<CanScheduleSeason>> GetCanScheduleSeason(GetCanScheduleSeasonRequest request, CancellationToken cancellation = default);
  Task<GameAsset> GetGameAsset(long gameId, CancellationToken cancellation = default);
}
