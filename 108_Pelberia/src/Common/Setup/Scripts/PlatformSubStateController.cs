/*
 * Shows one set of objects in the AR sub-state and another set in the VR sub-state of the platform
 * state, and switches them whenever that sub-state changes. Awake waits for the PlatformState
 * singleton, then subscribes to its sub-state and applies the current value. OnDisable drops the
 * subscription. OnEnable restores it and applies the value again, but only once the state has been
 * fetched.
 */
using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Common.Setup.Scripts
{
    public class PlatformSubStateController : MonoBehaviour
    {
        [SerializeField] private List<GameObject> _activateObjectsOnSubStateVr = new List<GameObject>();
        [SerializeField] private List<GameObject> _activateObjectsOnSubStateAr = new List<GameObject>();

        private PlatformState _platformState;

        private async void Awake()
        {
            await ManageStateHolders();
            ManageStateHolderSubscriptions();
            ManageObjectsActiveState();
        }

        private async System.Threading.Tasks.Task ManageStateHolders()
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void ManageStateHolderSubscriptions()
        {
            SynergyStateManager.Subscribe(this,
                                          OnPlatformSubStateChanged,
                                          _platformState?.PlatformSubState);
        }

        private void OnPlatformSubStateChanged()
        {
            ManageObjectsActiveState();
        }

        /// <summary>
        /// An object is active only when the sub-state matches its own list, so in any sub-state
        /// other than Ar or Vr both lists are deactivated.
        /// </summary>
        private void ManageObjectsActiveState()
        {
            foreach (var vrObject in _activateObjectsOnSubStateAr)
            {
                vrObject.SetActive(_platformState.PlatformSubState.Value == PlatformState.SubState.Ar);
            }
            
            foreach (var arObject in _activateObjectsOnSubStateVr)
            {
                arObject.SetActive(_platformState.PlatformSubState.Value == PlatformState.SubState.Vr);
            }
        }

        private void OnEnable()
        {
            // The first enable may run before Awake has fetched the state; Awake subscribes then.
            if (_platformState == null)
            {
                return;
            }

            // Clearing first means that an enable after a disable, or a repeated enable, ends with
            // exactly one subscription.
            SynergyStateManager.ClearAllSubscriptions(this);
            ManageStateHolderSubscriptions();
            ManageObjectsActiveState();
        }

        private void OnDisable()
        {
            // Subscriptions are dropped on disable and set up again in OnEnable.
            SynergyStateManager.ClearAllSubscriptions(this);
        }
    }
}
