/*
 * Lets a UI button move the intro flow past the control explanation step by calling the user
 * state's callback handler.
 */
using JetBrains.Annotations;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// Controls the control explanation popup.
    /// </summary>
    public class ControlExplanationController : MonoBehaviour
    {
        private SynergyUserState _userState;

        private void Awake()
        {
            // Until the user state singleton exists, _userState stays null and
            // ContinueFromControlExplanation does nothing.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
            });
        }

        private void OnDestroy()
        {
            // Removes this component's state-manager subscriptions, including the one made in
            // Awake.
            SynergyStateManager.ClearAllSubscriptions<ControlExplanationController>(this);
        }
    
        /// <summary>
        /// Continue with after closing the popup.
        /// </summary>
        [UsedImplicitly]
        public void ContinueFromControlExplanation()
        {
            // Both checks must pass, flow state Intro and sub-state ControlExplanation; a press in
            // any other state is ignored.
            if (_userState?.UserFlowState?.Value == SynergyUserState.FlowState.Intro 
                && _userState?.UserIntroSubState?.Value == SynergyUserState.IntroSubState.ControlExplanation)
            {
                _userState.CallbackHandler.UserContinueFromControlExplanation();
            }
        }
    }
}
