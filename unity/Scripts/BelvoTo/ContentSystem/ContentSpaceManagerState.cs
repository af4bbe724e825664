using Synergy.StateManager;

namespace BelvoTo.ContentSystem
{
    /// <summary>How far the space is loaded, and whether its content loads all at once (while editing).</summary>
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
        public StateField<bool> ForceFastLoad = new StateField<bool>(false, nameof(ForceFastLoad));
    }
}
