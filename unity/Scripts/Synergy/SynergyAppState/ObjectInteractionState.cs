using Synergy.StateManager;
using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The object the user selected to work on (the active object, whose menu shows) and the one
    /// the pointer went down on; ObjectInteractionManager publishes it and is its CallbackHandler.
    /// </summary>
    public class ObjectInteractionState : StateHolder<ObjectInteractionState>
    {
        public interface ICallbackHandler
        {
        }

        public ICallbackHandler CallbackHandler;

        public StateField<GameObject> ActiveObject = new StateField<GameObject>(null, nameof(ActiveObject));
        public StateField<GameObject> PointerDownObject = new StateField<GameObject>(null, nameof(PointerDownObject));
    }
}
