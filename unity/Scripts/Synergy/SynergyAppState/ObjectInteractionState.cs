using Synergy.StateManager;
using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The object the user works on (selected by a click or a grab; null when none) and the object under
    /// the pointer while it is pressed, as ObjectInteractionManager publishes them.
    /// </summary>
    public class ObjectInteractionState : StateHolder<ObjectInteractionState>
    {
        public interface ICallbackHandler
        {
        }

        public StateField<GameObject> ActiveObject = new StateField<GameObject>(null);
        public StateField<GameObject> PointerDownObject = new StateField<GameObject>(null);

        public ICallbackHandler CallbackHandler { get; set; }
    }
}
