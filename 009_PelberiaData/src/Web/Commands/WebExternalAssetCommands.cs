/*
 * Forwards external game create and update requests to an IBralavanApi built fresh for each call.
 * The caller's token is used both to get the client factory and for the request itself. Results
 * and exceptions go straight back to the caller; there is no response check here.
 */
using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client;
using Pelberia.Data.Commands;

namespace Pelberia.Data.Web.Commands
{
    public class WebExternalAssetCommands : IDataExternalAssetCommands
    {
        private readonly Func<CancellationToken, IEditorExternalAssetClientFactory> _clientFactory;

        public WebExternalAssetCommands(Func<CancellationToken, IEditorExternalAssetClientFactory> clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public Task<GameDetail> CreateGame(CreateGameRequest request, CancellationToken token = default)
        {
            IBralavanApi api = _clientFactory(token).Create();
            return api.CreateGame(request, token);
        }

        public Task UpdateGame(UpdateGameRequest request, CancellationToken token = default)
        {
            IBralavanApi api = _clientFactory(token).Create();
            return api.UpdateGame(request, token);
        }
    }
}
