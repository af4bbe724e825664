using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// Any enabled instance blocks input. The movement lock is taken on the first enable and
    /// released when the last one disables.
    /// </summary>
    public class AllInputBlocker : MonoBehaviour
    {
        /// <summary>
        /// Static and shared across all blockers. A HashSet keeps a repeated enable from counting
        /// the same blocker twice.
        /// </summary>
        private static readonly HashSet<AllInputBlocker> _activeBlockers = new();
        private static NavigationInputState _navigationInputState;

        private static readonly string navLock = "AllInputBlocker";

        private async void Awake()
        {
            // Resolved once for all instances. Until it arrives, the ?. calls below skip locking
            // and unlocking; if blockers are active when it arrives, the lock is taken then.
            if (_navigationInputState == null)
            {
                _navigationInputState = await SynergyStateManager.GetSingletonAsync<NavigationInputState>(this);
                if (_activeBlockers.Count > 0)
                    ActivateBlock();
            }
        }

        private void OnEnable()
        {
            _activeBlockers.Add(this);
            if (_activeBlockers.Count == 1)
            {
                ActivateBlock();
            }
        }

        private void OnDisable()
        {
            _activeBlockers.Remove(this);
            if (_activeBlockers.Count == 0)
            {
                DeactivateBlock();
            }
        }

        private void ActivateBlock()
        {
            _navigationInputState?.MovementLock.LockForKey(navLock);
        }

        private void DeactivateBlock()
        {
            _navigationInputState?.MovementLock.UnlockForKey(navLock);
        }

        /// <summary>
        /// Static accessor to get if interactions on aystem are blocked or not.
        /// </summary>
        public static bool IsInputBlocked => _activeBlockers.Count > 0;
    }
}
