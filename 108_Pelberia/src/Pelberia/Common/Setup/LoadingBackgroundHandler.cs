/*
 * Hides the scene behind a solid background and locks movement during initial loading, then
 * restores both. A Lock-mode instance, in Awake, sets its cameras to a solid colour, locks
 * movement under the key InitialLoading and subscribes to a static event. An Unlock-mode instance,
 * in Start, raises that event and destroys itself. Each Lock instance then switches its cameras to
 * the skybox, releases the same key and destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Synergy.StateManager;
using Synergy.SynergyAppState;


namespace Pelberia.Common.Setup
{
    public class LoadingBackgroundHandler : MonoBehaviour
    {
        /// <summary>
        /// Static, so an Unlock instance can reach Lock instances it holds no reference to,
        /// including ones in another scene.
        /// </summary>
        public static event Action OnUnlockedEvent;

        [SerializeField] private List<Camera> _activeCameras = new List<Camera>();
        [SerializeField] private Color _initialBackgroundColor = Color.black;

        private enum Mode
        {
            Lock,
            Unlock
        }

        [SerializeField] private Mode _mode = Mode.Lock;

        private void Awake()
        {
            if (_mode == Mode.Lock)
            {
                OnUnlockedEvent += Unlock;
                Lock();
            }
        }

        private void Start()
        {
            if (_mode == Mode.Unlock)
            {
                // Raised in Start, so Lock instances loaded alongside have already subscribed in
                // Awake; with no subscribers nothing happens.
                OnUnlockedEvent?.Invoke();
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            OnUnlockedEvent -= Unlock;
            SynergyStateManager.ClearAllSubscriptions<LoadingBackgroundHandler>(this);
        }

        private void Lock()
        {
            SetCameraBackgroundType(CameraClearFlags.SolidColor);

            SynergyStateManager.WaitForSingleton<NavigationInputState>(this, () =>
            {
                NavigationInputState navInputState = SynergyStateManager.GetSingleton<NavigationInputState>(false);
                navInputState.MovementLock.LockForKey("InitialLoading");
            });
        }

        private void Unlock()
        {
            SetCameraBackgroundType(CameraClearFlags.Skybox);

            SynergyStateManager.WaitForSingleton<NavigationInputState>(this, () =>
            {
                NavigationInputState navInputState = SynergyStateManager.GetSingleton<NavigationInputState>(false);
                navInputState.MovementLock.UnlockForKey("InitialLoading");
                // Destroyed inside the callback, after the unlock, so the object lives until the
                // navigation state exists.
                Destroy(gameObject);
            });
        }

        private void SetCameraBackgroundType(CameraClearFlags backgroundType)
        {
            foreach (Camera camera in _activeCameras)
            {
                camera.clearFlags = backgroundType;
                if (backgroundType == CameraClearFlags.SolidColor)
                {
                    camera.backgroundColor = _initialBackgroundColor;
                }
            }
        }
    }
}
