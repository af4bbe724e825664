/*
 * Forwards the start and end of an ObjectManipulator drag on this GameObject to two UnityEvents
 * set in the inspector. Awake gets the required manipulator and subscribes both handlers. Each
 * handler invokes its event only when it has at least one persistent listener, so an event whose
 * only listeners were added from script is never invoked.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    [RequireComponent(typeof(ObjectManipulator))]
    public class ViewerMovedHandler : MonoBehaviour
    {
        private ObjectManipulator _objectManipulator;
        [SerializeField] private UnityEvent _manipulationStartedEvent;
        [SerializeField] private UnityEvent _manipulationEndedEvent;

        private void Awake() {
            _objectManipulator = GetComponent<ObjectManipulator>();
            _objectManipulator.OnManipulationStarted.AddListener(ManipulationStarted);
            _objectManipulator.OnManipulationEnded.AddListener(ManipulationEnded);
        }

        private void ManipulationStarted(ManipulationEventData arg0) {
            if (_manipulationStartedEvent.GetPersistentEventCount() > 0) {
                _manipulationStartedEvent.Invoke();
            }
        }

        private void ManipulationEnded(ManipulationEventData arg0) {
            if (_manipulationEndedEvent.GetPersistentEventCount() > 0) {
                _manipulationEndedEvent.Invoke();
            }
        }
    }
}
