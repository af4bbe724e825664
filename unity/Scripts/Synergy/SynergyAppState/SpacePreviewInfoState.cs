using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// Looks up spaces for previews (deep links, PIN prompt) through its CallbackHandler,
    /// SpacePreviewInfoFetcher.
    /// </summary>
    public class SpacePreviewInfoState : StateHolder<SpacePreviewInfoState>
    {
        public interface ICallbackHandler
        {
            Task<(BackendFileInfo, SynergyHttpError)> GetFileInfoFromSpaceId(string spaceId);
            Task<SpacePreviewInfo> GetPreviewInfoForSpace(string spaceId, string workspaceId);
        }

        public ICallbackHandler CallbackHandler;
    }
}
