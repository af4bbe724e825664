/*
 * Routes game creation and updates to the web commands, but only while IOnline reports a
 * connection. When offline, both methods throw NotSupportedInOfflineModeException, so no game
 * operation goes through a local path or a change store.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Web;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Data.Composition.OfflineSupport.Commands
{
    public class ExternalAssetCommands : IDataExternalAssetCommands
    {
        private readonly IDataExternalAssetCommands _localCommands;
        private readonly IDataExternalAssetCommands _webCommands;
        private readonly IOnline _online;

        public ExternalAssetCommands(IDataExternalAssetCommands localCommands, IDataExternalAssetCommands webCommands, IOnline online)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            // online is required because both methods read IsConnected before any call, and a null
            // value fails here instead of on first use.
            this._online = online ?? throw new System.ArgumentNullException(nameof(online));
        }

        public async Task<GameDetail> CreateGame(CreateGameRequest request, CancellationToken token = default)
        {
            // The check runs before the request is sent, so offline nothing reaches the web
            // commands, and the exception names the method.
            if (!this._online.IsConnected) throw new NotSupportedInOfflineModeException("Not available offline", nameof(CreateGame));
            return await _webCommands.CreateGame(request, token);
        }

        public async Task UpdateGame(UpdateGameRequest request, CancellationToken token = default)
        {
            if (!this._online.IsConnected) throw new NotSupportedInOfflineModeException("Not available offline", nameof(UpdateGame));
            await _webCommands.UpdateGame(request, token);
        }
    }
}
