/*
 * Subscribes this component to user state changes once Init is called. Init takes the child canvas
 * and the SynergyUserState singleton, and awaits the PlatformState singleton if it is not yet
 * cached. It then registers with SynergyStateManager: on 2D platforms for the flow and intro
 * sub-states, otherwise also for login and connection state. OnDestroy drops every subscription
 * this component owns.
 */
using Synergy.SynergyAppState;
using Synergy.StateManager;
using Pelberia.Common.Setup;
using UnityEngine;

namespace Pelberia.Common.UI
{
    public class UserFlowController : MonoBehaviour
    {
        private SynergyUserState _userState;
        private Transform _avatarSelectionDefaultParent;
        private Vector3 _avatarSelectionDefaultPos = Vector3.zero;
        private Quaternion _avatarSelectionDefaultRotation = Quaternion.identity;
        
        private Transform _canvasTransform;
        private bool _avatarIntegrated = false;
        private PlatformState _platformState;
        
        /// <summary>
        /// Because this method is async void, callers cannot await it, so the subscription may
        /// complete after Init has returned.
        /// </summary>
        public async void Init(CommonSetupScript commonSetup)
        {
            _canvasTransform = GetComponentInChildren<Canvas>().transform;
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
            
            // Cached, so a later Init call skips the await.
            if(_platformState == null)
                _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

            //Use platform state here instead of #if in case thirdpartybuilds wants to use both 2d and xr platforms.
            if (_platformState.Is2dPlatform)
                SynergyStateManager.Subscribe(this,On2dUserStateChanged, _userState.UserFlowState, _userState.UserIntroSubState);
            else
                SynergyStateManager.Subscribe(this, OnUserStateChanged, _userState.UserFlowState, _userState.UserLoginState, _userState.ConnectionState, _userState.UserIntroSubState); 
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        private void On2dUserStateChanged()
        {
        }
        
        private void OnUserStateChanged()
        {
        }
    }
}
