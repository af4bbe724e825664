/*
 * Declares game creation and game update against the external asset service models; creation
 * returns the resulting game detail, and both take an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using AssetModel = Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;

namespace Pelberia.Data.Commands;

public interface IDataExternalAssetCommands
{
    Task<AssetModel.GameDetail> CreateGame(AssetModel.CreateGameRequest request, CancellationToken token = default);
    Task UpdateGame(AssetModel.UpdateGameRequest request, CancellationToken token = default);
}
