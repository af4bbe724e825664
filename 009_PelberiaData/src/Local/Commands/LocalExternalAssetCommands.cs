/*
 * Rejects external game creation and updates. Both methods throw
 * NotSupportedInOfflineModeException at the call with a message and the method name. The request
 * and token are never read, and no store is touched.
 */
using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client.Web;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Commands;

public class LocalExternalAssetCommands : IDataExternalAssetCommands
{
    public Task<GameDetail> CreateGame(CreateGameRequest request, CancellationToken token = default)
    {
        throw new NotSupportedInOfflineModeException(
            "Can't create game while offline",
            nameof(CreateGame)
        );
    }

    public Task UpdateGame(UpdateGameRequest request, CancellationToken token = default)
    {
        throw new NotSupportedInOfflineModeException(
            "Can't update game while offline",
            nameof(UpdateGame)
        );
    }
}
