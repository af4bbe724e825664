/*
 * Mirrors the interactable flag of the component managed by a sibling PermissionInteractable onto
 * an MRTK pressable-button UX controller. It syncs once in Start and again on every
 * InteractableStateUpdated event until OnDestroy unsubscribes.
 */
using UnityEngine;
using BelvoTo.ContentSystem.PermissionSystem;

namespace Pelberia.Common
{
    public class PermissionMRTKInteractable : MonoBehaviour
    {
        [SerializeField]
        private MRTKPressableButtonUXController _uxController;

        private PermissionInteractable _permissionInteractable;

        private void Start()
        {
            _permissionInteractable = GetComponent<PermissionInteractable>();
            // Without a PermissionInteractable on the same GameObject nothing is subscribed and
            // the controller is never updated.
            if (_permissionInteractable != null)
            {
                UpdateMRTKInteractableState();
                _permissionInteractable.InteractableStateUpdated += UpdateMRTKInteractableState;
            }
        }

        private void OnDestroy()
        {
            if (_permissionInteractable != null)
            {
                _permissionInteractable.InteractableStateUpdated -= UpdateMRTKInteractableState;
            }
        }

        private void UpdateMRTKInteractableState()
        {
            if (_permissionInteractable != null)
            {
                var managedComponent = _permissionInteractable.GetManagedComponent;
                // Skipped when either the managed component or the serialized controller is
                // unassigned.
                if (managedComponent != null && _uxController != null)
                {
                    _uxController.UpdateButtonState(managedComponent.interactable);
                }
            }
        }
    }
}
