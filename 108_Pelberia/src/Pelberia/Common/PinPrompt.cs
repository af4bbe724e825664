/*
 * Drives the PIN entry prompt on top of the inherited space preview. When the input handler
 * reports its last character, the PIN is sent through the PIN state holder. The prompt then reacts
 * to the holder's response status and response through subscriptions. In progress, the form is
 * dimmed and a spinner is shown. On error, the form shakes, an expiry or not-found message is
 * chosen, the PIN is cleared and refocused, and timed fades run. On success, the preview info for
 * the space is looked up and shown. Closing resets the holder's values. Awake applies the iOS
 * offsets and button callbacks only after the state holders load, and SendPinForm awaits the same
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;

namespace Pelberia.Common
{
    public class PinPrompt : SpacePreview
    {
        /// <summary>
        /// Also sets the length of the outline fades and of the full error-text timeline in
        /// FadeInstructionText.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private float _errorFadeDuration = 5f;
        /// <summary>
        /// Playback speed applied to the "WrongPinAnimation" clip before each shake.
        /// </summary>
        [SerializeField] private float _errorShakeAnimationSpeed = 1.5f;
        [SerializeField] private string _pinNotFoundMsg = "Invalid - Please double-check your entry code";
        [SerializeField] private string _pinGoneMsg = "Expired - You need a fresh code";
        
        [Header("Prompt UI Elements")]
        [SerializeField] private Button _mainCloseButton;
        [SerializeField] private Button _closeImmediateButton;
        [SerializeField] private Button _closePreviewImmediateButton;
        [SerializeField] private PinInputFieldHandler _inputFieldHandler;
        [SerializeField] private TMPro.TMP_Text _instructionText;
        [SerializeField] private TMPro.TMP_Text _wrongPinText;
        [SerializeField] private Animation _inputFormAnimation;
        [SerializeField] private CanvasGroup _inputFormCanvasGroup;
        [SerializeField] private GameObject _loadingSpinner;

        /// <summary>
        /// Applied once in ApplyVerticalOffset as an anchored Y position.
        /// </summary>
        [Header("Ios Vertical Offset Settings")]
        [SerializeField] private float _iphoneOffsetY = 450f;
        [SerializeField] private float _ipadPromptOffsetY = 650f;
        [SerializeField] private float _ipadPreviewOffsetY = 150f;
        [SerializeField] private RectTransform _pinPromptParent;

        public event Action PinPromptClosed;
        private PinStateHolder _pinState;
        private PlatformState _platformState;
        private VrKeyboardState _keyboardState;
        /// <summary>
        /// Collects every tween started for the error state, so that a later status change can kill
        /// them all.
        /// </summary>
        private List<Sequence> _tweenSequences;
        /// <summary>
        /// Kept so that a repeated failure closes the previous popup before showing a new one.
        /// </summary>
        private SynergyPopup _wrongWorkspacePopup;
        /// <summary>
        /// Stored so that SendPinForm can await it; a PIN completed during initialization waits
        /// instead of reaching a null _pinState.
        /// </summary>
        private Task _initTask;
        
        /// <summary>
        /// Subscribes to OnLastCharEntered before the await, so a PIN finished during loading is
        /// still caught. Unity's overloaded == returns true for a destroyed object, so the check
        /// after the await skips setup when the prompt was destroyed meanwhile.
        /// </summary>
        protected override async void Awake()
        {
            base.Awake();
            _tweenSequences = new List<Sequence>();
            _inputFieldHandler.OnLastCharEntered += SendPinForm;

            _initTask = InitializeStateHolders();
            await _initTask;
            if (this == null) return;
            ApplyVerticalOffset();
            SetButtonCallbacks();
            SetLoadingSpinnerActive(false);
            SetCanvasGroupAlpha(true);
            
            // Resets the text alphas at the end of the frame, after other setup in this frame has
            // run.
            StartCoroutine(CoroutineRunner.RunAtEndOfFrame(ResetTextColor));
        }

        /// <summary>
        /// The keyboard state is only fetched on VR, so _keyboardState stays null on other
        /// platforms, and HideVrKeyboard relies on that.
        /// </summary>
        private async Task InitializeStateHolders()
        {
            _pinState = await SynergyStateManager.GetSingletonAsync<PinStateHolder>(this);
            if (this == null) return;
            SynergyStateManager.Subscribe<PinPrompt>(this, OnPinResponseStatusChanged, _pinState.PinResponseStatus);
            SynergyStateManager.Subscribe<PinPrompt>(this, OnPinResponseChanged, _pinState.PinResponse);

            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            if (_platformState.IsVR)
            {
                _keyboardState = await SynergyStateManager.GetSingletonAsync<VrKeyboardState>(this);
            }
        }

        private void OnDisable() => HideVrKeyboard();
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (_inputFieldHandler != null)
            {
                _inputFieldHandler.OnLastCharEntered -= SendPinForm;
            }
            
            RemoveButtonCallbacks();
            SynergyStateManager.ClearAllSubscriptions<PinPrompt>(this);
        }
        
        /// <summary>
        /// The iPad check runs after the iPhone check, so if both were true the iPad offset would
        /// win; the preview parent moves only on iPad and only when it has a RectTransform.
        /// </summary>
        private void ApplyVerticalOffset()
        {
            if (_platformState.IsIphone.Value)
            {
                _pinPromptParent.anchoredPosition = new Vector2(_pinPromptParent.anchoredPosition.x, _iphoneOffsetY);
            }
            
            if (_platformState.IsIpad.Value)
            {
                _pinPromptParent.anchoredPosition = new Vector2(_pinPromptParent.anchoredPosition.x, _ipadPromptOffsetY);

                if (_previewParent.TryGetComponent(out RectTransform previewParentRect))
                {
                    previewParentRect.anchoredPosition = new Vector2(previewParentRect.anchoredPosition.x, _ipadPreviewOffsetY);
                }
            }
        }

        /// <summary>
        /// The main close button calls the inherited SetClosePopupActive(true) instead of closing,
        /// while both immediate buttons close at once and record the caller "User".
        /// </summary>
        protected override void SetButtonCallbacks()
        {
            base.SetButtonCallbacks();
            _mainCloseButton.onClick.AddListener(() => SetClosePopupActive(true));
            _closeImmediateButton.onClick.AddListener(() =>
            {
                OnCloseButtonPressed();
                EmmitCloseButtonAnalytics("User");
            });
            _closePreviewImmediateButton.onClick.AddListener(() =>
            {
                OnCloseButtonPressed();
                EmmitCloseButtonAnalytics("User");
            });
        }

        /// <summary>
        /// Payload shape: CallMode holds a dictionary whose InitializedBy entry is the caller
        /// string.
        /// </summary>
        private static void EmmitCloseButtonAnalytics(string caller)
        {
            new CustomAnalyticsEvent("ClosedLMSPromptWithoutLaunch", new Dictionary<string, object>
            {
                { "CallMode", new Dictionary<string, string>
                    {
                        { "InitializedBy", caller }
                    }
                }
            });
        }
        
        protected override void RemoveButtonCallbacks()
        {
            base.RemoveButtonCallbacks();
            _mainCloseButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// InProgress shows the spinner, dims the form to 0.05 alpha and kills tweens. Error hides
        /// the spinner, restores full alpha and starts the error animation. Any other status kills
        /// tweens and resets the text alphas and cell outlines.
        /// </summary>
        private void OnPinResponseStatusChanged()
        {
            PinResponseStatus status = _pinState.PinResponseStatus.Value;
            SetLoadingSpinnerActive(status == PinResponseStatus.InProgress);
            SetCanvasGroupAlpha(status != PinResponseStatus.InProgress);

            if (status == PinResponseStatus.Error)
            {
                StartWrongPinAnimation();
            }
            else if (status == PinResponseStatus.InProgress)
            {
                KillActiveSequences();
            }
            else if (status != PinResponseStatus.InProgress)
            {
                KillActiveSequences();
                ResetTextColor();
                ResetPinCharOutline();
            }
        }
        
        /// <summary>
        /// ClearPin is called with true, so the hidden field is reactivated at the end of the frame
        /// and the user can retype at once. The fades add their sequences to _tweenSequences.
        /// </summary>
        private void StartWrongPinAnimation()
        {
            ShakePinPrompt();
            SetWrongPinText();
            ClearPinForm(true);
            SelectFirstInputChar();
            FadePinFormOutline();
            FadeInstructionText();
        }

        private void ShakePinPrompt()
        {
            _inputFormAnimation["WrongPinAnimation"].speed = _errorShakeAnimationSpeed;
            _inputFormAnimation.Play();
        }

        /// <summary>
        /// With no error value, the message keeps whatever text it had before.
        /// </summary>
        private void SetWrongPinText()
        {
            if (_pinState.PinResponseError.Value == null)
            {
                return;
            }
            
            SynergyHttpError error = _pinState.PinResponseError.Value;
            // HTTP 410 (Gone) shows the expired message; any other status shows the not-found
            // message.
            _wrongPinText.text = (int)error.StatusCode == 410 ? _pinGoneMsg : _pinNotFoundMsg;
        }

        private void ClearPinForm(bool reActivateKeyboard)
        {
            _inputFieldHandler.ClearPin(reActivateKeyboard);
        }

        private void SelectFirstInputChar()
        {
            _inputFieldHandler.SelectPinChar(0);
        }
        
        private void FadePinFormOutline()
        {
            List<Sequence> sequences = _inputFieldHandler.ActivateInputFieldOutline(_errorFadeDuration);
            _tweenSequences.AddRange(sequences);
        }

        /// <summary>
        /// With the default 5 s, the instruction text hides almost at once (0.01 s) and the error
        /// text appears. After a 3 s wait, the error text fades out over 1.5 s and the instruction
        /// text fades back in over 0.5 s, for 5 s in total.
        /// </summary>
        private void FadeInstructionText()
        {
            Sequence textSequence = DOTween.Sequence().Append(DOTween.ToAlpha(
                () => _instructionText.color, 
                color => _instructionText.color = color,
                0.0f,
                0.01f));

            Sequence errorTextOutSequence = DOTween.Sequence().Append(DOTween.ToAlpha(
                () => _wrongPinText.color,
                color => _wrongPinText.color = color,
                1.0f,
                0.01f));

            Sequence errorInstructionTextSequence = DOTween.Sequence()
                .PrependInterval(_errorFadeDuration * 0.6f)
                .Append(DOTween.ToAlpha(
                    () => _wrongPinText.color,
                    color => _wrongPinText.color = color,
                    0.0f,
                    _errorFadeDuration * 0.3f))
                .Append(DOTween.ToAlpha(
                    () => _instructionText.color,
                    color => _instructionText.color = color,
                    1.0f,
                    _errorFadeDuration * 0.1f));
            _tweenSequences.AddRange(new [] { textSequence, errorTextOutSequence, errorInstructionTextSequence});
        }

        private void SetLoadingSpinnerActive(bool active)
        {
            if (_loadingSpinner.activeSelf == active)
            {
                return;
            }
            _loadingSpinner.SetActive(active);
        }

        /// <summary>
        /// Parsed as (alpha == 1.0f) == fadeIn, so the method returns when the alpha already
        /// matches the request; dimming uses 0.05 rather than 0, so the form stays faintly visible.
        /// </summary>
        private void SetCanvasGroupAlpha(bool fadeIn)
        {
            if (_inputFormCanvasGroup.alpha == 1.0f == fadeIn)
            {
                return;
            }
            _inputFormCanvasGroup.alpha = fadeIn ? 1.0f : 0.05f;
        }

        /// <summary>
        /// Restores the resting state, with the instruction fully opaque and the error text fully
        /// transparent.
        /// </summary>
        private void ResetTextColor()
        {
            if (_instructionText.color.a < 1.0f)
            {
                Color color = _instructionText.color;
                color.a = 1.0f;
                _instructionText.color = color;
            }

            if (_wrongPinText.color.a > 0.0f)
            {
                Color color = _wrongPinText.color;
                color.a = 0.0f;
                _wrongPinText.color = color;
            }
        }

        private void ResetPinCharOutline()
        {
            _inputFieldHandler.ResetPinInputCharOutlineColors();
        }

        /// <summary>
        /// A null response hides the preview, which is what ResetPinStates triggers; a non-null
        /// response acts only when the status is Success.
        /// </summary>
        private void OnPinResponseChanged()
        {
            if (_pinState.PinResponse.Value == null)
            {
                HideSpacePreview();
                return;
            }
            
            if (_pinState.PinResponseStatus.Value == PinResponseStatus.Success)
            {
                HandleValidPinResponseReceived();
            }
        }

        /// <summary>
        /// The response is checked again after the await, because a close during the lookup may
        /// have reset it to null; a missing sprite or title falls back to the fallback thumbnail or
        /// "Training Space".
        /// </summary>
        private async void HandleValidPinResponseReceived()
        {
            SpacePreviewInfo previewInfo = await GetSpacePreviewInfo(_pinState.PinResponse.Value.SpaceId);
            if (_pinState.PinResponse.Value == null)
            {
                return;
            }
            if (previewInfo == null)
            {
                CallWrongWorkspacePopup();
            }
            else
            {
                Sprite thumbnailSprite = previewInfo.Sprite != null ? previewInfo.Sprite : _fallbackThumbnail;
                string spaceTitle = !string.IsNullOrEmpty(previewInfo.Title) ? previewInfo.Title : "Training Space";
                ShowSpacePreview(thumbnailSprite, spaceTitle);
            }
            
            // Clears the PIN without reactivating the field, and hides the VR keyboard once the
            // result is on screen.
            ClearPinForm(false);
            HideVrKeyboard();
        }

        /// <summary>
        /// Closes any earlier popup first, so that at most one of these is shown; each one stays
        /// for 10 seconds.
        /// </summary>
        private void CallWrongWorkspacePopup()
        {
            if (_wrongWorkspacePopup != null)
            {
                _wrongWorkspacePopup.ClosePopup();
                _wrongWorkspacePopup = null;
            }
            
            const string message = "Could not find training program. \nEnsure you're in the correct workspace and try again.";
            _wrongWorkspacePopup = PopupManager.Instance.CallFadePopup(new PopupSettings
            {
                Message = message,
                MessageType = PopupManager.MessageType.Error,
                ActiveTime = 10.0f
            });
        }

        private void HideVrKeyboard()
        {
            if (_keyboardState == null)
            {
                return;
            }
            _keyboardState.CurrentFocus.Set(null);
        }

        /// <summary>
        /// Raises PinPromptClosed only after the base close has run.
        /// </summary>
        protected override void ClosePreview()
        {
            base.ClosePreview();
            PinPromptClosed?.Invoke();
        }
        
        protected override void OnCloseButtonPressed()
        {
            base.OnCloseButtonPressed();
            // Resetting the holder's values fires the subscriptions, so OnPinResponseChanged hides
            // the preview and OnPinResponseStatusChanged restores the visuals.
            ResetPinStates();
        }

        private void ResetPinStates()
        {
            _pinState.PinResponse.Set(null);
            _pinState.PinResponseStatus.Set(PinResponseStatus.Default);
        }

        /// <summary>
        /// The PIN is read before the await, in hyphenated form such as "AB-1234", so a later edit
        /// cannot change what is sent.
        /// </summary>
        private async void SendPinForm()
        {
            string pin = _inputFieldHandler.GetPin();
            await _initTask;
            _pinState.CallbackHandler.SendPin(pin);
        }

        /// <summary>
        /// Joins from the PIN response only after the base join reports success.
        /// </summary>
        protected override async Task<bool> JoinPreviewSpace()
        {
            if (!await base.JoinPreviewSpace())
            {
                return false;
            }
            _pinState.CallbackHandler.JoinSpaceFromPinResponse();
            return true;
        }

        /// <summary>
        /// When canBeClosed is false, all four close buttons are hidden; otherwise showClosePanel
        /// chooses between the panel-based buttons and the immediate ones. The method ends by
        /// focusing the first cell.
        /// </summary>
        public void ShownPinPrompt(bool canBeClosed, bool showClosePanel = true)
        {
            EmmitOpenButtonAnalytics(showClosePanel);
            
            if (canBeClosed)
            {
                _mainCloseButton.gameObject.SetActive(showClosePanel);
                _closeImmediateButton.gameObject.SetActive(!showClosePanel);
                _previewCloseButton.gameObject.SetActive(showClosePanel);
                _closePreviewImmediateButton.gameObject.SetActive(!showClosePanel);
            }
            else
            {
                _mainCloseButton.gameObject.SetActive(false);
                _closeImmediateButton.gameObject.SetActive(false);
                _previewCloseButton.gameObject.SetActive(false);
                _closePreviewImmediateButton.gameObject.SetActive(false);
            }

            SelectFirstInputChar();
        }

        private static void EmmitOpenButtonAnalytics(bool showClosePanel)
        {
            // The caller is "Portal" when the close panel is shown and "User" otherwise.
            string caller = showClosePanel ? "Portal" : "User";
            new CustomAnalyticsEvent("CalledLMSPrompt", new Dictionary<string, object>
            {
                { "CallMode", new Dictionary<string, string>
                    {
                        { "InitializedBy", caller }
                    }
                }
            });
        }
        
        private void RemoveSequenceFromList(Sequence sequence)
        {
            if (_tweenSequences.Contains(sequence))
            {
                _tweenSequences.Remove(sequence);
            }
        }

        /// <summary>
        /// Iterates over a copy because RemoveSequenceFromList changes the list. Kill(false) stops
        /// the tweens without jumping to their end values, which can leave colors mid-fade; this is
        /// why the non-error status branch then calls ResetTextColor.
        /// </summary>
        private void KillActiveSequences()
        {
            Sequence[] sequences = _tweenSequences.ToArray();
            foreach (Sequence sequence in sequences)
            {
                sequence.Kill(false);
                RemoveSequenceFromList(sequence);
            }
        }
    }
}
