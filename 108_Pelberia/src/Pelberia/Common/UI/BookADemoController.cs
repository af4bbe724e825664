/*
 * Opens an embedded web browser while the user's login state is BOOKADEMO, and locks movement for
 * the same period. Start waits for the user state, grabs the navigation input state and subscribes
 * to login changes. Each change creates or destroys the single browser instance and then
 * re-applies the movement lock under one fixed key. OnDestroy releases that key and drops the
 * subscriptions.
 */
using System;
using Microsoft.MixedReality.Toolkit.Experimental.UI;
using Microsoft.MixedReality.Toolkit.UI;
using Newtonsoft.Json;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.UI
{
    public class BookADemoController : MonoBehaviour
    {
        #region Inspector Variables

        [Header("References")]
        [SerializeField]
        private Transform _overrideParent;

        [SerializeField]
        private GameObject _createUserWebBrowserPrefab;

        #endregion

        private BookADemoWebbrowser _createUserWebBrowserInstance;

        private SynergyUserState _userState;
        private NavigationInputState _navigationInputState;

        /// <summary>
        /// One key per feature, so this component's lock can be lifted without touching locks held
        /// by others under different keys.
        /// </summary>
        private const string _navigationLockKey = "CreateFreeUserBrowser";

        private async void Start()
        {
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            // Fetched without awaiting, so it can be null; every use below goes through ?. and
            // then simply skips locking.
            _navigationInputState = SynergyStateManager.GetSingleton<NavigationInputState>(this);
            SynergyStateManager.Subscribe(this, OnUserLoginStateChanged, _userState.UserLoginState);
        }

        private void OnDestroy()
        {
            // Releases the lock even if the object is destroyed mid-demo, so movement is not left
            // blocked.
            _navigationInputState?.MovementLock.UnlockForKey(_navigationLockKey);
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        private void OnUserLoginStateChanged()
        {
            if (_userState?.UserLoginState?.Value == SynergyUserState.LoginState.BOOKADEMO)
            {
                // Repeated BOOKADEMO notifications reuse the existing browser instead of spawning
                // a second one.
                if (_createUserWebBrowserInstance == null)
                {
                    // Parented under _overrideParent when one is assigned, otherwise under this
                    // object.
                    _createUserWebBrowserInstance = Instantiate(_createUserWebBrowserPrefab,
                        _overrideParent == null ? transform : _overrideParent).GetComponent<BookADemoWebbrowser>();
                }


            }
            else
            {
                if (_createUserWebBrowserInstance != null)
                {
                    // Clearing the reference after teardown lets the next BOOKADEMO notification
                    // create a fresh browser.
                    _createUserWebBrowserInstance.DestroyBrowserInstance();
                    _createUserWebBrowserInstance = null;
                }
            }
            
            SetNavigationLockState();
        }

        private void SetNavigationLockState()
        {
            // The lock mirrors the login state on every change, locked exactly while it is
            // BOOKADEMO.
            _navigationInputState?.MovementLock.SetLockedForKey(_navigationLockKey,
                 _userState?.UserLoginState?.Value == SynergyUserState.LoginState.BOOKADEMO);
        }
    }
}
