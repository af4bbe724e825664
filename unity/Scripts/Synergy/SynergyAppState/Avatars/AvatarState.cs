using Pelberia.Common.Multiplayer.Avatars;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The avatar manager the avatar menus work with, published by it, and the equipment the local
    /// avatar carries and the one its preview tries on.
    /// </summary>
    public class AvatarState : StateHolder<AvatarState>
    {
        public StateField<SynergyAvatarManager> Manager = new StateField<SynergyAvatarManager>(null);
        public StateField<string> LocalEquipmentString = new StateField<string>(null, nameof(LocalEquipmentString));
        public StateField<string> PreviewEquipmentString = new StateField<string>(null, nameof(PreviewEquipmentString));
    }
}
