/*
 * Drives one answer row of a quiz question. Setup stores the answer, mode, owning window and
 * localized text loader, then UpdateTexts shows the toggle or result icon that fits the mode, plus
 * the feedback line. Toggle changes recolor the row and are passed to the window through
 * RequestAnswerToggle, while UpdateState lets the window set the toggle without raising that
 * event. Pointer enter and exit set a hover flag that feeds the text and hover-mark colors. On iOS
 * the toggles are made non-interactive, touches are hit-tested every frame instead, and the audio
 * button stays visible.
 */
using Common.CVI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Toggle and audio handlers read _window and _answer, so Setup has to run before the row is
    /// interacted with.
    /// </summary>
    public class AnswerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        // Setup
        [SerializeField]
        private TMP_Text _answerText;
        [SerializeField]
        private Toggle _singleToggle;
        [SerializeField]
        private Toggle _multiToggle;
        [SerializeField]
        private Image _correctAnswer;
        [SerializeField]
        private Image _wrongAnswer;
        [SerializeField]
        private Image _missingAnswer;
        [SerializeField]
        private StylableComponent.CviColor _defaultTextColor = StylableComponent.CviColor.DarkGrey;
        [SerializeField]
        private StylableComponent.CviColor _selectedTextColor = StylableComponent.CviColor.Important;
        [SerializeField]
        private StylableComponent.CviColor _defaultIconColor = StylableComponent.CviColor.Important;
        [SerializeField]
        private StylableComponent.CviColor _selectedIconColor = StylableComponent.CviColor.White;
        [SerializeField]
        private StylableComponent.CviColor _hoverColor = StylableComponent.CviColor.Accent4;
        [SerializeField]
        private Button _backgroundButton;
        [SerializeField]
        private Button _playAudioButton;
        [SerializeField]
        private Image _hoverMark;
        [SerializeField]
        private GameObject _speakOnGoing;
        [SerializeField]
        private TMP_Text _feedbackLine;


        private QuizAnswer _answer;
        private LocalizedLoader _localizedLoader;
        private AnswerMode _mode;
        /// <summary>
        /// Set by UpdateTexts to the single or multi toggle, or to null in the result modes, which
        /// makes SwitchToggle and UpdateColor do nothing.
        /// </summary>
        private Toggle _activeToggle;
        private QuestionWindow _window;
        private bool _hovered = false;
        /// <summary>
        /// Non-null while an audio request is in flight; the callback registered in
        /// OnPlayAudioClicked sets it back to null on cancellation.
        /// </summary>
        private System.Threading.CancellationTokenSource _mySource;

        /// <summary>
        /// Stays null until the awaited lookup in Awake completes; every reader checks for null and
        /// then behaves as on a non-iOS platform.
        /// </summary>
        private Synergy.SynergyAppState.PlatformState _platformState;

        /// <summary>
        /// Listeners are wired before the await so clicks work at once; the audio button starts
        /// hidden and on other platforms OnPointerEnter and OnPointerExit show and hide it.
        /// </summary>
        async void Awake()
        {
            _singleToggle.onValueChanged.AddListener(OnToggleChanged);
            _multiToggle.onValueChanged.AddListener(OnToggleChanged);

            _playAudioButton.onClick.AddListener(OnPlayAudioClicked);
            _backgroundButton?.onClick.AddListener(OnBackgroundClicked);
            _playAudioButton.gameObject.SetActive(false);

            _platformState = await Synergy.StateManager.SynergyStateManager.GetSingletonAsync<Synergy.SynergyAppState.PlatformState>(this);
            if (_platformState.IsIOS)
            {
                // On iOS the toggles ignore direct taps; HandleIosClicking flips the active toggle
                // from the background area instead.
                _singleToggle.interactable = false;
                _multiToggle.interactable = false;
                _playAudioButton.gameObject.SetActive(true);
            }
        }

        private void Update()
        {

            if (_platformState != null && _platformState.IsIOS)
            {
                HandleIosClicking();
            }
        }

        /// <summary>
        /// Acts only on the frame a touch begins, so a held finger flips the toggle once; a touch
        /// outside both the background and the audio button is turned into a pointer exit to clear
        /// the hover state.
        /// </summary>
        private void HandleIosClicking()
        {
            if (BelvoTo.Utilities.InputUtil.GetInputState() != TouchPhase.Began)
            {
                return;
            }
            bool rectBackgroundTouch = RectTransformUtility.RectangleContainsScreenPoint(_backgroundButton.GetComponent<RectTransform>(), BelvoTo.Utilities.InputUtil.GetInputPosition(), Camera.main);
            bool rectAudioTouch = RectTransformUtility.RectangleContainsScreenPoint(_playAudioButton.GetComponent<RectTransform>(), BelvoTo.Utilities.InputUtil.GetInputPosition(), Camera.main);
            
            if (rectBackgroundTouch)
            {
                SwitchToggle();
            }
            if (!rectBackgroundTouch && !rectAudioTouch)
                OnPointerExit(new PointerEventData(EventSystem.current)
                {
                    position = BelvoTo.Utilities.InputUtil.GetInputPosition()
                });
            
        }

        /// <summary>
        /// On iOS the background touch is already handled by HandleIosClicking, so the click is
        /// ignored here to keep the toggle from flipping twice.
        /// </summary>
        private void OnBackgroundClicked()
        {
            if (_platformState != null && _platformState.IsIOS)
            {
                return;
            }
            SwitchToggle();
        }

        /// <summary>
        /// Only Single and Multi modes flip; assigning isOn notifies listeners, so OnToggleChanged
        /// recolors the row and forwards the new state to the window.
        /// </summary>
        private void SwitchToggle()
        {
            if (_window != null && _activeToggle != null)
            {
                if (_mode == AnswerMode.Single || _mode == AnswerMode.Multi)
                {
                    _activeToggle.isOn = !_activeToggle.isOn;
                }
            }
        }

        /// <summary>
        /// Single and Multi are selectable modes with their own toggle; Correct, Wrong and Missing
        /// are result views that show an icon and the feedback line.
        /// </summary>
        public enum AnswerMode
        {
            Single,
            Multi,
            Correct,
            Wrong,
            Missing
        }

        /// <summary>
        /// Reads the state from _activeToggle rather than from the event argument, then passes it
        /// on with the answer.
        /// </summary>
        private void OnToggleChanged(bool value)
        {
            var state = _activeToggle.isOn;
            UpdateColor(_activeToggle);
            _window.RequestAnswerToggle(_answer, state);
        }

        /// <summary>
        /// Every Image under the toggle gets the selected or default icon color, and the text gets
        /// the selected or default text color unless hovered; for example a checked, hovered answer
        /// gets _hoverColor text while its icons keep _selectedIconColor.
        /// </summary>
        private void UpdateColor(Toggle activeToggle)
        {
            if (_activeToggle == null)
            {
                return;
            }
            var state = activeToggle.isOn;

            var images = activeToggle.transform.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                image.color = StylableComponent.GetCviColor(state ? _selectedIconColor : _defaultIconColor);
            }

            Color textColor = StylableComponent.GetCviColor(state ? _selectedTextColor : _defaultTextColor);
            if (_hovered)
            {
                textColor = StylableComponent.GetCviColor(_hoverColor);
            }

            if (_hoverMark != null)
            {
                if (_platformState == null || !_platformState.IsIOS)
                {
                    // The hover mark shows only for a hovered, unchecked answer and takes the
                    // sprite of the toggle's graphic; on iOS it is left untouched.
                    _hoverMark.gameObject.SetActive(_hovered && !state);
                    _hoverMark.sprite = (_activeToggle.graphic as Image).sprite;
                }
            }
            
            _answerText.color = textColor;
        }

        /// <summary>
        /// Can be called again to reuse the row with another answer or mode, because UpdateTexts
        /// rebuilds the whole visible state before the row is activated.
        /// </summary>
        public void Setup(QuizAnswer answer, AnswerMode mode, QuestionWindow window, LocalizedLoader localizedLoader)
        {
            _window = window;
            _answer = answer;
            _localizedLoader = localizedLoader;
            _mode = mode;

            UpdateTexts();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides every indicator first so only the one for the current mode remains; a toggle is
        /// reset to off without notifying listeners, so the window gets no deselection call.
        /// </summary>
        public void UpdateTexts()
        {
            _answerText.text = _localizedLoader.GetTextForPrefixedID(_answer.AnswerID);
            _singleToggle?.gameObject.SetActive(false);
            _multiToggle?.gameObject.SetActive(false);
            _correctAnswer?.gameObject.SetActive(false);
            _wrongAnswer?.gameObject.SetActive(false);
            _missingAnswer?.gameObject.SetActive(false);

            switch (_mode)
            {
                case AnswerMode.Single:
                    _singleToggle.SetIsOnWithoutNotify(false);
                    _singleToggle?.gameObject.SetActive(true);
                    _activeToggle = _singleToggle;
                    break;
                case AnswerMode.Multi:
                    _activeToggle = _multiToggle;
                    _multiToggle.SetIsOnWithoutNotify(false);
                    _multiToggle?.gameObject.SetActive(true);
                    break;
                case AnswerMode.Correct:
                    _correctAnswer?.gameObject.SetActive(true);
                    _activeToggle = null;
                    break;
                case AnswerMode.Wrong:
                    _wrongAnswer?.gameObject.SetActive(true);
                    _activeToggle = null;
                    break;
                case AnswerMode.Missing:
                    _missingAnswer?.gameObject.SetActive(true);
                    _activeToggle = null;
                    break;
            }

            // Result modes show the answer's feedback text; selectable modes hide the line.
            if (_mode == AnswerMode.Missing || _mode == AnswerMode.Wrong || _mode == AnswerMode.Correct)
            {
                _feedbackLine.gameObject.SetActive(true);
                _feedbackLine.text = _localizedLoader.GetTextForPrefixedID(_answer.FeedbackID);
            }
            else
            {
                _feedbackLine.gameObject.SetActive(false);
            }

            // In result modes _activeToggle is null, so UpdateColor returns early and the text
            // keeps its current color.
            UpdateColor(_activeToggle);
        }

        /// <summary>
        /// Sets the toggle without firing OnToggleChanged, so no RequestAnswerToggle call comes
        /// back to the window.
        /// </summary>
        public void UpdateState(bool stateActivation)
        {
            _activeToggle.SetIsOnWithoutNotify(stateActivation);
            UpdateColor(_activeToggle);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_platformState == null || !_platformState.IsIOS)
            {
                _playAudioButton.gameObject.SetActive(true);
            }
            
            _hovered = true;
            UpdateColor(_activeToggle);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_platformState == null || !_platformState.IsIOS)
            {
                _playAudioButton.gameObject.SetActive(false);
            }

            _hovered = false;
            UpdateColor(_activeToggle);
        }

        /// <summary>
        /// A click while _mySource is set asks the window to stop audio instead of starting a
        /// second playback.
        /// </summary>
        private async void OnPlayAudioClicked()
        {
            if (_mySource != null)
            {
                _window.StopAudio();
                return;
            }
            var mySource = new System.Threading.CancellationTokenSource();
            var myToken = mySource.Token; // get current local instance
            _mySource = mySource; // assign to shared field
            // Whenever the source is cancelled, this clears _mySource and restores the button
            // graphic, which allows playback to start again.
            myToken.Register(() =>
            {
                _mySource = null;
                _speakOnGoing?.SetActive(false);
                _playAudioButton.targetGraphic.enabled = true;
            }); // register once
            var id = _answer.AnswerID;
            // If a non-blank feedback line is visible, as in the result modes, the feedback audio
            // plays instead of the answer's.
            if (_feedbackLine != null && _feedbackLine.gameObject.activeSelf && !string.IsNullOrWhiteSpace(_feedbackLine.text))
            {
                id = _answer.FeedbackID;
            }
            _window.PlayAudioWithId(id, mySource);
            // Polls every 10 ms, keeping the speaking indicator on and the button graphic hidden;
            // the loop ends only when the source passed to PlayAudioWithId is cancelled.
            while (!myToken.IsCancellationRequested)
            {
                _speakOnGoing?.SetActive(true);
                _playAudioButton.targetGraphic.enabled = false;
                await System.Threading.Tasks.Task.Delay(10);
            }
        }

    }
}
