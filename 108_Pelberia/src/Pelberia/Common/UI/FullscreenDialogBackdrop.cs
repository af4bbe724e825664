using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// A backdrop used for fullscreen dialogs.
    /// It blocks user input to avoid interaction with objects behind the dialog.
    /// </summary>
    public class FullscreenDialogBackdrop : MonoBehaviour
    {
        private NavigationInputState _navigationInputState;    
        private object _lockKey;

        /// <summary>
        /// The key is created asynchronously, so an OnEnable that runs before this finishes locks
        /// nothing; the lock is then taken here once the key exists.
        /// </summary>
        private async void Awake()
        {
            _navigationInputState = await SynergyStateManager.GetSingletonAsync<NavigationInputState>(this);
            _lockKey = _navigationInputState.MovementLock.CreateKey();
            if (this != null && isActiveAndEnabled)
            {
                _navigationInputState.MovementLock.LockForKey(_lockKey);
            }
        }

        private void OnEnable()
        {
            if (gameObject.activeInHierarchy)
            {
                // The active check skips locking when a parent is inactive; the lock and unlock
                // for the key must stay paired, or movement stays locked.
                _navigationInputState?.MovementLock.LockForKey(_lockKey);    
            }
        }
        
        private void OnDisable()
        {
            _navigationInputState?.MovementLock.UnlockForKey(_lockKey);
        }
    }
}
