/*
 * Moves a poke pointer's raycast origin onto a fingertip object for the pointer's hand and parents
 * the matching finger cursors under that fingertip. Each frame on visionOS or Quest, it copies the
 * matching cursor's finger position and rotation onto the fingertip. The finger cursors are
 * collected once into a static list shared by all instances, and an instance count clears that
 * list when the last instance is destroyed. Both fingertip objects are hidden while a tool is
 * grabbed and shown again when it is released.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.Synergy.Shared.Tools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class PokePointerOriginSetter : MonoBehaviour
    {
        [SerializeField] private GameObject _leftFingerTipLocation;
        [SerializeField] private GameObject _rightFingerTipLocation;

        /// <summary>
        /// This list is static and shared by all instances. It is filled once and cleared when
        /// the last instance is destroyed.
        /// </summary>
        private static List<SynergyFingerCursor> _fingers = new List<SynergyFingerCursor>();
        /// <summary>
        /// Incremented in Awake and decremented in OnDestroy; when it reaches zero, the shared list
        /// is cleared and the search flag is reset, so the next instance searches again.
        /// </summary>
        private static int _instanceCount;

        private PlatformState _platformState;
        private SynergyPokePointer _pointer;
        private Handedness _currentHandedness;
        private GameObject _currentFingerTipLocation;
        private static bool _foundFingers;

        private void Awake()
        {
            _instanceCount++;
        }

        /// <summary>
        /// The tool events are subscribed even when no SynergyPokePointer is present, and Update
        /// stays idle until the awaited platform state arrives.
        /// </summary>
        private async void Start()
        {
            _pointer = GetComponent<SynergyPokePointer>();

            if (_pointer != null)
            {
                FindActiveFingerCursors();
                SetFingerTipLocationBasedOnHandedness();
                SetFingerCursorLocationBasedOnHandedness();
            }

            ToolWrapperBase.OnToolGrabbed += DeactivatePokePointerVisuals;
            ToolWrapperBase.OnToolReleased += ActivatePokePointerVisuals;

            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void OnDestroy()
        {
            ToolWrapperBase.OnToolGrabbed -= DeactivatePokePointerVisuals;
            ToolWrapperBase.OnToolReleased -= ActivatePokePointerVisuals;
            if (--_instanceCount > 0) return;
            _foundFingers = false;
            _fingers.Clear();
        }

        private void Update()
        {
            // Finger tracking is only copied on visionOS or Oculus Quest; on every other platform
            // the fingertips stay where setup left them.
            if (_platformState == null || (!_platformState.IsVisionOS.Value && !_platformState.IsOculusQuest.Value)) return;

            // Set the active finger cursor origin to the right or left FingerTipLocation
            foreach (var finger in _fingers)
            {
                // If several cursors match the current hand, each one writes in turn and the last
                // in the list wins.
                if (finger.Pointer != null && finger.Pointer.Controller.ControllerHandedness == _currentHandedness)
                {
                    _currentFingerTipLocation.transform.position = finger.GetFingerPosition();
                    _currentFingerTipLocation.transform.rotation = finger.GetFingerRotation();
                }
            }
        }

        private void DeactivatePokePointerVisuals()
        {
            _leftFingerTipLocation.SetActive(false);
            _rightFingerTipLocation.SetActive(false);
        }

        /// <summary>
        /// Turns both fingertips back on, not only the one enabled at setup.
        /// </summary>
        private void ActivatePokePointerVisuals()
        {
            _leftFingerTipLocation.SetActive(true);
            _rightFingerTipLocation.SetActive(true);
        }

        private void FindActiveFingerCursors()
        {
            //Find disabled objects
            if (_foundFingers == false)
            {
                // Resources.FindObjectsOfTypeAll also returns inactive objects, which a scene
                // search would skip.
                var foundFingers = Resources.FindObjectsOfTypeAll<SynergyFingerCursor>();

                foreach (var finger in foundFingers)
                {
                    _fingers.Add(finger);
                }
            }

            // Set even when nothing was found, so no instance searches again until the shared list
            // is cleared.
            _foundFingers = true;
        }

        private void SetFingerTipLocationBasedOnHandedness()
        {
            SetCurrentHandedness(_pointer.Handedness);

            // Set LeftFingerTip and RightFingerTip locations based on controller handedness
            if (_currentHandedness == Handedness.Left)
            {
                SetFingerTipLocationActive(true, false);
                SetFingerTipLocationActive(false, true);
                SetPointerRaycastOrigin(_leftFingerTipLocation.transform);
            }
            else if (_currentHandedness == Handedness.Right)
            {
                SetFingerTipLocationActive(true, true);
                SetFingerTipLocationActive(false, false);
                SetPointerRaycastOrigin(_rightFingerTipLocation.transform);
            }

            SetActiveFingerTipLocation();
        }

        private void SetCurrentHandedness(Handedness handedness)
        {
            _currentHandedness = handedness;
        }

        private void SetActiveFingerTipLocation()
        {
            // The choice depends on which fingertip is active, not on handedness, so if both are
            // active it picks the right one.
            _currentFingerTipLocation = (_rightFingerTipLocation.activeSelf) ? _rightFingerTipLocation : _leftFingerTipLocation;

        }

        private void SetFingerTipLocationActive(bool active, bool isRight)
        {
            if (isRight)
            {
                _rightFingerTipLocation.SetActive(active);
            }
            else
            {
                _leftFingerTipLocation.SetActive(active);
            }
        }

        private void SetPointerRaycastOrigin(Transform origin)
        {
            _pointer.RaycastOrigin = origin;
        }

        private void SetFingerCursorLocationBasedOnHandedness()
        {
            foreach (var finger in _fingers)
            {
                if (finger.Pointer != null && finger.Pointer.Controller.ControllerHandedness == _currentHandedness)
                {
                    // Parenting and zeroing the local position snaps the cursor exactly onto the
                    // fingertip.
                    finger.gameObject.transform.parent = _currentFingerTipLocation.transform;
                    finger.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
}
