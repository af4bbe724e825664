/*
 * Shows a QR code marker in the content space and lets the user tap it to enter a floor height.
 * The height is stored on the active content space and passed to the content space manager as a
 * new master position. Awake awaits the procedure and platform states, and in edit mode subscribes
 * to edit-mode changes so the marker can fade or hide during test play. Update polls input every
 * frame, and DidClickQrCode counts a click only when both the press and the release land on the
 * marker. The renderer alpha is shared state: at zero alpha the marker ignores input.
 */
using System;
using System.Globalization;
using Common.CVI;
using UnityEngine;
using UnityEngine.EventSystems;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Pelberia.Common.Procedures;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using DG.Tweening;
using Synergy.Modules.PopupSystem;

namespace Common.Procedures
{
    public class PhysicalSpaceHolder : MonoBehaviour
    {
        /// <summary>
        /// Compared against the GameObject of each raycast hit's collider, so this must be the
        /// object that carries the QR collider.
        /// </summary>
        [SerializeField] private GameObject _qrCode;
        [SerializeField] private SpriteRenderer _qrCodeSpriteRenderer;
        [SerializeField] private SpriteRenderer _qrCodeBackFaceRenderer;
        private ProcedureManagerState _managerState;
        private PlatformState _platformState;
        private bool _isProcedureBuilder;
        private Sequence _qrCodeFadeTween;
        private SynergyPopup _inputPopup;
        /// <summary>
        /// Set by a press that lands on the QR code and read on release, so a click needs both the
        /// press and the release to hit it.
        /// </summary>
        private bool _didStartClickingQrCode;

        async void Awake()
        {
            _managerState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

            // Edit mode is read only once here; only ProcedureEditMode is watched afterwards.
            _isProcedureBuilder = _managerState != null && _managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;
            if (_isProcedureBuilder && _managerState != null)
            {
                SynergyStateManager.Subscribe(this, OnProcedureModeChanged, _managerState.ProcedureEditMode);
            }
            // Start may have run SetupQrCode before these awaits finished, while _platformState
            // was still null; this second call applies the AR check once the platform state is
            // known.
            SetupQrCode();
        }

        private void OnDestroy()
        {
            CloseInputPopup();
            SynergyStateManager.ClearAllSubscriptions(this);
            // Killing the tween keeps its setter from writing to the renderers after destruction.
            _qrCodeFadeTween?.Kill(); _qrCodeFadeTween = null;
        }
        
        void Start()
        {
            SetupQrCode();
        }

        private void Update()
        {
            if (DidClickQrCode())
            {
                QrCodeClicked();
            }
        }

        private void CloseInputPopup()
        {
            if (_inputPopup == null) return; // NOTE doesn't return if gameObject is not active
            _inputPopup.ClosePopup();
            _inputPopup = null;
        }

        private void QrCodeClicked()
        {
            // Deselect any selected object
            MonoSingleton<ObjectInteractionManager>.Instance.DeselectActiveGameObject();

            // Close existing input popup
            CloseInputPopup();

            // Create input popup to set height
            string oldHeightStr = $"{MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset:0.###}"; // Round to millimeter
            // Set by the popup's input callback and read later by the Ok handler; Cancel simply
            // drops it.
            string newHeightStr = null;
            // The prefilled text uses at most three decimals, so an offset of 0.12345 shows as
            // 0.123 and 1.2 shows as 1.2.
            _inputPopup = MonoSingleton<PopupManager>.Instance.CallInputPopup("Enter height in meters", oldHeightStr,
                s => { newHeightStr = s; }, PopupManager.MessageType.Question,
                new() {
                    new("Cancel", null, StylableButton.ColorTheme.BlueOutline),
                    new("Ok", () =>
                    {
                        // An empty field, or one the callback never filled, closes the popup with
                        // no change.
                        if (string.IsNullOrEmpty(newHeightStr)) return;
                        // Invariant culture makes the dot the decimal separator on every device
                        // locale, and NumberStyles.Float rejects "1,5". Values outside -5 to 5
                        // (both ends allowed) show an error popup and change nothing.
                        if (!float.TryParse(newHeightStr, NumberStyles.Float, CultureInfo.InvariantCulture, out float newHeight) ||
                            newHeight < -5 || newHeight > 5)
                        {
                            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new() { Header = "Error", Message = "Please enter a valid height.", MessageType = PopupManager.MessageType.Error, Buttons = new() { new("Ok", null, StylableButton.ColorTheme.BlueOutline) } });
                            return;
                        }

                        MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.FloorOffset = newHeight;
                        // The height is applied as a pure vertical offset with no rotation: 1.2
                        // gives the master position (0, 1.2, 0).
                        MonoSingleton<ContentSpaceManager>.Instance.OnMasterPositionFound(Vector3.up * newHeight, Quaternion.identity, newHeight);
                    }, StylableButton.ColorTheme.BlueOutline)});
        }

        private bool DidClickQrCode()
        {
            // Only the Began and Ended phases of the first input are handled; every other phase
            // returns false.
            switch (InputUtil.GetInputState(0))
            {
                case TouchPhase.Began:
                case TouchPhase.Ended:
                    // A release counts only if the matching press started on the QR code.
                    if (InputUtil.GetInputState(0) == TouchPhase.Ended && !_didStartClickingQrCode) return false;
                    // At zero alpha, as after the test-play fade, the marker takes no clicks.
                    if (_qrCodeSpriteRenderer.color.a <= 0) return false; // fully transparent => not active

                    // The flag is cleared on both phases before any hit test, so a release over UI
                    // or elsewhere also cancels a pending click.
                    _didStartClickingQrCode = false;
                    // Taps over UI are ignored and leave any open input popup open.
                    if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return false; // click over UI
                    CloseInputPopup(); // Close input popup but only if we would not click UI

                    Vector2 inputPosition = InputUtil.GetInputPosition();
                    Ray ray = Camera.main.ScreenPointToRay(inputPosition);
                    // If nothing is hit at all, there is no need to collect every hit.
                    if (!Physics.Raycast(ray)) return false;

                    float qrMaxDist = float.MaxValue;
                    float closestOtherDist = float.MaxValue;
                    bool didHitQr = false;
                    RaycastHit[] raycastResults = Physics.RaycastAll(ray);
                    foreach (RaycastHit raycastResult in raycastResults)
                    {
                        if (raycastResult.collider.gameObject == _qrCode)
                        {
                            didHitQr = true;
                            qrMaxDist = raycastResult.distance;
                            // Our QR code does not block raycasts
                            continue;
                        }
                        // The closest other hit is kept, since RaycastAll gives no order.
                        closestOtherDist = Mathf.Min(closestOtherDist, raycastResult.distance);
                    }
                    // Example: a QR hit at 2.0 m and a wall at 1.5 m rejects the tap, while a wall
                    // at 3.0 m behind the code does not. Without a QR hit, the other distances
                    // don't matter.
                    if (didHitQr && closestOtherDist < qrMaxDist) // another object closer than QR code was hit
                    {
                        return false;
                    }

                    if (InputUtil.GetInputState(0) == TouchPhase.Began)
                    {
                        // The press only arms the click; the result comes on release.
                        _didStartClickingQrCode = didHitQr;
                        return false;
                    }

                    return didHitQr;
            }
            return false;
        }

        private void SetupQrCode()
        {
            //disables the qr code when using a non qr board
            if (MonoSingleton<ContentSpaceManager>.SafeInstance?.CurrentContentSpace?.IsQrSpace == false ||
                _platformState != null && _platformState.IsARSupported)
            {
                // A missing manager or content space yields null, not false, so it does not hide
                // the marker; only a known non-QR space or an AR-capable platform does.
                gameObject.SetActive(false);
                return;
            }
            
            // Floor codes are turned 90 degrees about X; all other types are turned 180 degrees
            // about Y.
            _qrCode.transform.localRotation = MonoSingleton<ContentSpaceManager>.Instance.CurrentContentSpace.QrCodeType == ContentSpaceSetup.EQrCodeType.Floor
                ? Quaternion.Euler(90f, 0, 0)
                : Quaternion.Euler(0f, 180f, 0f);
        }

        private void OnProcedureModeChanged()
        {
            // Any running fade is stopped first so it cannot overwrite the colors set below.
            _qrCodeFadeTween?.Kill(); _qrCodeFadeTween = null;
            if (_managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.TestPlay)
            {
                // Test play from the start (no target, or both step group and step at or below
                // zero) fades the marker out; test play from a later step hides it at once.
                if (_managerState.TestPlayStateTarget.Value == null || (_managerState.TestPlayStateTarget.Value.StepGroup <= 0 && _managerState.TestPlayStateTarget.Value.Step <= 0))
                {
                    // After one second, alpha tweens linearly from its current value to 0 over one
                    // second, written to both the front and back renderers.
                    _qrCodeFadeTween = DOTween.Sequence()
                        .AppendInterval(1) // Give a bit of time to see first progress step
                        .Append(DOTween.To(() => _qrCodeSpriteRenderer.color.a, alpha => _qrCodeSpriteRenderer.color = _qrCodeBackFaceRenderer.color = new Color(1, 1, 1, alpha), 0, 1))
                        .SetEase(Ease.Linear)
                        .Play();
                }
                else
                {
                    _qrCodeSpriteRenderer.color = _qrCodeBackFaceRenderer.color = new Color(1, 1, 1, 0);
                }
            }
            else
            {
                // Outside test play both faces return to opaque white, so the marker can be
                // clicked again.
                _qrCodeSpriteRenderer.color = _qrCodeBackFaceRenderer.color = _managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.TestPlay ? new Color(1, 1, 1, 0.1f) : Color.white;
            }
        }
    }
}
