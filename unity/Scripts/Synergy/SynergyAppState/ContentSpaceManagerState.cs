using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// How far the content space manager has loaded the current space, in order (scripts compare
    /// with &lt; and &gt;=), and whether it should skip the slow parts of loading.
    /// </summary>
    public class ContentSpaceManagerState : StateHolder<ContentSpaceManagerState>
    {
        public enum SpaceLoadState
        {
            Idle,
            Loading,
            Loaded,
            Ready,
        }

        public StateField<SpaceLoadState> LoadState = new StateField<SpaceLoadState>(SpaceLoadState.Idle, nameof(LoadState));
        public StateField<bool> ForceFastLoad = new StateField<bool>(false);
    }
}
