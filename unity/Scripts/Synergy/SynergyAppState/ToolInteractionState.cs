using Synergy.StateManager;
using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The tools the local user holds (each field the tool holding it, or null); while any is held,
    /// object selection pauses.
    /// </summary>
    public class ToolInteractionState : StateHolder<ToolInteractionState>
    {
        public StateField<MonoBehaviour> DrawingPenToolGrabbed = new StateField<MonoBehaviour>(null);
        public StateField<MonoBehaviour> EraserToolGrabbed = new StateField<MonoBehaviour>(null);
        public StateField<MonoBehaviour> LaserPointerToolGrabbed = new StateField<MonoBehaviour>(null);
        public StateField<bool> AnyToolGrabbed = new StateField<bool>(false);
    }
}
