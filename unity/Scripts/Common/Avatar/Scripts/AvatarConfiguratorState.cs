using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using Synergy.StateManager;

namespace Common.Avatar.Scripts
{
    /// <summary>The avatar configurator as its pages see it: which page is open, and the thumbnails of the avatar's parts.</summary>
    public class AvatarConfiguratorState : StateHolder<AvatarConfiguratorState>
    {
        public interface ICallbackHandler
        {
            /// <summary>The thumbnail of a part (a file of the workspace), or the error that kept it.</summary>
            Task<(byte[], SynergyHttpError)> GetThumbnail(string fileInfoId);
        }

        public ICallbackHandler CallbackHandler;

        public StateField<bool> MenuOpenState = new StateField<bool>(false, nameof(MenuOpenState));
        public StateField<AvatarMenuType> MenuType = new StateField<AvatarMenuType>(AvatarMenuType.Face, nameof(MenuType));
    }
}
