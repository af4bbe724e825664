/*
 * Runs the action passed to Init whenever this object receives a pointer click, and marks the
 * event as used.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Pelberia.Common.JsonEditor {

    class RightClicker : MonoBehaviour, IPointerClickHandler {

        private UnityAction _action;
        public void Init(UnityAction action) {
            _action = action;
        }
        public void OnPointerClick(PointerEventData eventData) {
            eventData.Use();
            _action.Invoke();
        }
    }

}
