/*
 * Builds one main-menu button entry whose interactable and permission flags follow the role in the
 * user's selected workspace. The constructor defers all setup until the user-state singleton
 * exists. It then initializes the entry, adds it to the provider's list, and subscribes to
 * workspace and login-state changes. Both change paths recompute the two flags through the same
 * evaluators, and the finalizer clears the subscriptions.
 */
#region Usings

using System;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.Events;
using BelvoTo.InternalBackend;

#endregion

namespace Pelberia.Common
{
    public class MainMenuButtonProvider : SingleUIElementProvider<MainMenuButtonData, MainMenuButtonDisplay>
    {
        private readonly Func<SynergyRole, bool> _roleEvaluator;
        private readonly bool _requiredPlatformStateMet;
        private SynergyUserState _userState;
        private readonly MainMenuButtonData _entry;
        
        public MainMenuButtonProvider(RectTransform prefab, string title, string subtitle, UnityAction callback,
            Sprite sprite, bool requiredPlatformStateMet = true, Func<SynergyRole, bool> roleEvaluator = null,
            SessionProvider sessionProvider = null) : base(prefab)
        {
            _requiredPlatformStateMet = requiredPlatformStateMet;
            _roleEvaluator = roleEvaluator;
            
            _entry = new MainMenuButtonData();

            // Until this callback runs, _entries stays empty and _userState is null, so the
            // provider offers no button yet.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
                bool isButtonInteractable = EvaluateInteractableState();
                bool doesUserHaveCorrectPermissions = EvaluatePermissions();
                _entry.Init(prefab.sizeDelta, title, subtitle, callback, isButtonInteractable,
                    doesUserHaveCorrectPermissions, sprite, sessionProvider);
                _entries.Add(_entry);

                _entry.Interactable = isButtonInteractable;
                SynergyStateManager.Subscribe<MainMenuButtonProvider>(this, OnSelectedWorkSpaceChanged, _userState.SelectedWorkSpace);
                SynergyStateManager.Subscribe<MainMenuButtonProvider>(this, OnLoginStateChanged, _userState.UserLoginState);
            });
        }

        void OnLoginStateChanged()
        {
            // Only the loaded-target-workspace login state triggers a re-evaluation; other login
            // transitions leave both flags as they were.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.LoadedTargetWorkspace)
            {
                OnSelectedWorkSpaceChanged();
            }
        }

        ~MainMenuButtonProvider()
        {
            SynergyStateManager.ClearAllSubscriptions<MainMenuButtonProvider>(this);
        }
        
        private void OnSelectedWorkSpaceChanged()
        {
            _entry.Interactable = EvaluateInteractableState();
            _entry.UserHasPermissions = EvaluatePermissions();
        }

        /// <summary>
        /// Differs from EvaluatePermissions only by also requiring _requiredPlatformStateMet, and a
        /// null evaluator accepts any selected workspace. For example, with the platform state
        /// unmet and a workspace selected, this returns false while EvaluatePermissions returns
        /// true.
        /// </summary>
        private bool EvaluateInteractableState()
        {
            if (_requiredPlatformStateMet)
            {
                if (_userState?.SelectedWorkSpace?.Value != null)
                {
                    return _roleEvaluator == null || _roleEvaluator(_userState.SelectedWorkSpace.Value.Role);    
                }
            }
            return false;
        }

        private bool EvaluatePermissions()
        {
            return _userState?.SelectedWorkSpace?.Value != null && (_roleEvaluator == null || _roleEvaluator(_userState.SelectedWorkSpace.Value.Role));
        }
    }
}
