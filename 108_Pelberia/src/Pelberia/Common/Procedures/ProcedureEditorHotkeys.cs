/*
 * Turns keyboard input into camera actions for a procedure editor: snapping to fixed views,
 * orbiting, panning, zooming, framing content, and toggling the transform space and collider
 * display. The caller polls CheckInput with the current modifier state, and the else-if chain runs
 * at most one action per call, returning true when it does. Held direction and zoom keys repeat
 * through ShouldTrigger, which keeps a timer for each key in two dictionaries. Every action goes
 * through RTG.RTFocusCamera, and framing reads the live player and content booth through the
 * ProcedureEditViewSync fetched in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Pelberia.Common.JsonEditor;
using Common.Procedures.UI;
using TMPro;

namespace Pelberia.Common.Procedures
{
    public class ProcedureEditorHotkeys : MonoBehaviour
    {
        /// <summary>
        /// Degrees turned per trigger; keys 4 and 6 apply it as yaw, and keys 8 and 2 apply it as
        /// pitch.
        /// </summary>
        [SerializeField] private float _orbitDegreesPerPress = 15f;
        /// <summary>
        /// Scales the camera-space unit direction passed to PanCamera, so each trigger moves the
        /// camera by this many world units.
        /// </summary>
        [SerializeField] private float _panAmountPerPress = 0.1f;
        /// <summary>
        /// Passed to PerformSmoothZoom as +step for the minus keys and as -step for the plus or
        /// equals keys.
        /// </summary>
        [SerializeField] private float _zoomStepFactor = 0.5f;


        /// <summary>
        /// A held key fires once on press, again after 0.6 s, and then every 0.1 s; a 0.75 s hold
        /// fires at 0, 0.6 and 0.7 s.
        /// </summary>
        private const float RepeatDelay = 0.6f;
        private const float RepeatInterval = 0.1f;
        /// <summary>
        /// Seconds the key has been held, summed from Time.deltaTime.
        /// </summary>
        private readonly Dictionary<KeyCode, float> _keyHoldTime = new Dictionary<KeyCode, float>();
        /// <summary>
        /// Hold time at which the next repeat fires; it grows by RepeatInterval after each repeat.
        /// </summary>
        private readonly Dictionary<KeyCode, float> _nextRepeatTime = new Dictionary<KeyCode, float>();


        // --- Standard 6-View Matrix ---
        private static readonly Quaternion FrontView = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        private static readonly Quaternion BackView = Quaternion.LookRotation(Vector3.back, Vector3.up);
        /// <summary>
        /// Looks along -X, so the camera faces the scene from the +X side.
        /// </summary>
        private static readonly Quaternion RightView = Quaternion.LookRotation(Vector3.left, Vector3.up);
        private static readonly Quaternion LeftView = Quaternion.LookRotation(Vector3.right, Vector3.up);
        /// <summary>
        /// Looking straight down needs an up hint that is not parallel to forward, so +Z is used
        /// and shows at the top of the screen.
        /// </summary>
        private static readonly Quaternion TopView = Quaternion.LookRotation(Vector3.down, Vector3.forward);
        private static readonly Quaternion BottomView = Quaternion.LookRotation(Vector3.up, Vector3.back);

        private bool ShouldTrigger(KeyCode key)
        {
            if (Input.GetKeyDown(key))
            {
                // This reset happens on key-down, so each new press starts its timing afresh.
                _keyHoldTime[key] = 0f;
                _nextRepeatTime[key] = RepeatDelay;
                return true;
            }

            if (Input.GetKey(key))
            {
                // Starts timing for a key found held with no recorded key-down, for example when
                // an earlier branch or a short-circuited || skipped this call on its press frame.
                if (!_keyHoldTime.ContainsKey(key) || !_nextRepeatTime.ContainsKey(key))
                {
                    _keyHoldTime[key] = 0f;
                    _nextRepeatTime[key] = RepeatDelay;
                }
                _keyHoldTime[key] += Time.deltaTime;
                if (_keyHoldTime[key] >= _nextRepeatTime[key])
                {
                    // The threshold moves forward instead of the hold time resetting, so repeats
                    // follow total hold time; at most one repeat fires per frame, even after a
                    // long frame.
                    _nextRepeatTime[key] += RepeatInterval;
                    return true;
                }
            }

            return false;
        }

        ProcedureEditViewSync _viewSync;
        void Awake()
        {
            _viewSync = GetComponent<ProcedureEditViewSync>();
        }

        public bool CheckInput(bool ctrl, bool alt, bool shift, JsonEditorManager.OnFocusRequestedEvent requestFocus)
        {
            // Keys typed into a focused TMP input field must not move the camera; returning false
            // tells the caller the key was not handled.
            if (EventSystem.current.currentSelectedGameObject != null &&
                EventSystem.current.currentSelectedGameObject.GetComponent<TMP_InputField>())
            {
                return false;
            }
            var cam = RTG.RTFocusCamera.Get;

            if (cam == null) return false;

            // Keeps the plain-letter shortcuts X and C from firing inside modifier combos; F is
            // blocked only by Ctrl.
            bool noModifier = !ctrl && !alt && !shift;

            if (Input.GetKeyDown(KeyCode.Home))
            {
                FocusOnAllContent(cam);
                return true;
            }
            else if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Alpha0)) { if (GizmoPanel.ResetViewAction != null) { GizmoPanel.ResetViewAction(); } else { cam.ResetToInitialPos(); } return true; }
            // Smart View Logic (Ctrl = Unseen Side)
            else if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1)) { SetOrthoView(cam, ctrl ? BackView : FrontView); return true; }
            else if (Input.GetKeyDown(KeyCode.Keypad3) || Input.GetKeyDown(KeyCode.Alpha3)) { SetOrthoView(cam, ctrl ? LeftView : RightView); return true; }
            else if (Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Alpha5)) { cam.PerformProjectionSwitch(); return true; } // Cycle Proj

            else if (Input.GetKeyDown(KeyCode.Keypad7) || Input.GetKeyDown(KeyCode.Alpha7)) { SetOrthoView(cam, ctrl ? BottomView : TopView); return true; }

            // --- Continuous Camera Directions ---
            else if (ShouldTrigger(KeyCode.Keypad4) || ShouldTrigger(KeyCode.Alpha4))
            {
                // With Ctrl held, the arrow-like keys pan in camera space; without it, they orbit.
                // Key 4 gives +yaw, key 6 gives -yaw, key 8 gives +pitch and key 2 gives -pitch.
                if (ctrl) PanCamera(cam, Vector3.left);
                else OrbitCamera(cam, 0, _orbitDegreesPerPress);
                return true;
            }
            else if (ShouldTrigger(KeyCode.Keypad6) || ShouldTrigger(KeyCode.Alpha6))
            {
                if (ctrl) PanCamera(cam, Vector3.right);
                else OrbitCamera(cam, 0, -_orbitDegreesPerPress);
                return true;
            }
            else if (ShouldTrigger(KeyCode.Keypad8) || ShouldTrigger(KeyCode.Alpha8))
            {
                if (ctrl) PanCamera(cam, Vector3.up);
                else OrbitCamera(cam, _orbitDegreesPerPress, 0);
                return true;
            }
            else if (ShouldTrigger(KeyCode.Keypad2) || ShouldTrigger(KeyCode.Alpha2))
            {
                if (ctrl) PanCamera(cam, Vector3.down);
                else OrbitCamera(cam, -_orbitDegreesPerPress, 0);
                return true;
            }

            // --- Utilities ---
            else if (Input.GetKeyDown(KeyCode.KeypadDivide) || Input.GetKeyDown(KeyCode.Slash) || // This is the non-capslock slash bc its easier to press in the editor
                (noModifier && (Input.GetKeyDown(KeyCode.X))))
            {
                // Toggle World/Local
                _viewSync?.UpdateTransformSpace();
                return true;
            }
            else if (noModifier && Input.GetKeyDown(KeyCode.C))
            {
                // The flag is static, so the toggle reaches every ColliderRenderer at once.
                ColliderRenderer.ShowColliders = !ColliderRenderer.ShowColliders;

                return true;
            }
            else if (ShouldTrigger(KeyCode.KeypadMinus) || ShouldTrigger(KeyCode.Minus))
            {
                ZoomCamera(cam, _zoomStepFactor); return true;
            }
            else if (ShouldTrigger(KeyCode.KeypadPlus) || ShouldTrigger(KeyCode.Plus) || ShouldTrigger(KeyCode.Equals))
            {
                ZoomCamera(cam, -_zoomStepFactor); return true;
            }
            else if (Input.GetKeyDown(KeyCode.KeypadPeriod) || Input.GetKeyDown(KeyCode.Period) ||
                   (!ctrl && Input.GetKeyDown(KeyCode.F)))
            {
                // Period or F frames whatever the caller's callback selects; if no callback is
                // given, the key is still consumed.
                requestFocus?.Invoke(); return true;
            }

            return false;
        }

        // --- Actions ---
        private void SetOrthoView(RTG.RTFocusCamera cam, Quaternion targetRotation)
        {
            cam.PerformUnadjustedProjectionSwitch(true); // Force Ortho
            cam.PerformRotationSwitch(targetRotation);
        }

        private void OrbitCamera(RTG.RTFocusCamera cam, float degreesX, float degreesY)
        {
            // Proper Orbit: Rotate around World Up (Y) for Left/Right, and Camera Right (X) for Up/Down
            // 1. Get current rotation
            var currentRot = cam.TargetCamera.transform.rotation;

            // 2. Calculate yaw (World Y)
            var yawRot = Quaternion.AngleAxis(degreesY, Vector3.up);

            // 3. Calculate pitch (Camera Local X)
            var pitchRot = Quaternion.AngleAxis(degreesX, cam.TargetCamera.transform.right);

            // 4. Combine: Apply Yaw -> Pitch -> Current
            var targetRot = pitchRot * yawRot * currentRot;

            // Both rotations pre-multiply, so they act in world space and yaw keeps the horizon
            // level. Each call has only one non-zero angle, so the order of the two never changes
            // the result.
            cam.PerformRotationSwitch(targetRot);
        }

        private void PanCamera(RTG.RTFocusCamera cam, Vector3 direction)
        {
            // TransformDirection maps the local left, right, up or down onto the camera's axes;
            // for example, Vector3.right times 0.1 moves 0.1 units along the camera's right.
            var worldDir = cam.TargetCamera.transform.TransformDirection(direction) * _panAmountPerPress;
            cam.PanWorldSpace(worldDir);
        }

        private void ZoomCamera(RTG.RTFocusCamera cam, float amount)
        {
            cam.PerformSmoothZoom(amount);
        }

        private void FocusOnAllContent(RTG.RTFocusCamera cam)
        {
            // Home does nothing until a live player with an elements parent exists.
            ProcedurePlayer player = _viewSync.Editor.CurrentLivePlayer;
            if (player == null || player.ProcedureElementsParent == null) return;

            // Check for Content Viewer elements (ModelImporter / Video / etc)
            // If none, fallback to procedure parent
            GameObject contentObj = _viewSync.Editor.ContentPhotoBooth?.GetModelObject() ?? player.ProcedureElementsParent.gameObject;

            // Passing false skips inactive children, so hidden objects don't enlarge the framed
            // bounds; with no renderers at all, nothing is framed.
            Renderer[] renderers = contentObj.GetComponentsInChildren<Renderer>(false);
            if (renderers.Length == 0) return;

            // RTFocusCamera.Focus requires a list of GameObjects (selection).
            // Passing the raw content root likely includes wrapper objects (Pivots/Locals) that don't have Renderers,
            // causing RTG's bounds calc to invalidate or miss the actual content.
            List<GameObject> objs = new List<GameObject>();
            // Contains keeps one entry per GameObject, at a cost that grows with the square of the
            // renderer count.
            foreach (var renderer in renderers)
            {
                // Avoid duplicates
                if (!objs.Contains(renderer.gameObject)) objs.Add(renderer.gameObject);
            }

            if (objs.Count > 0)
            {
                cam.Focus(objs);
            }
        }
    }
}
