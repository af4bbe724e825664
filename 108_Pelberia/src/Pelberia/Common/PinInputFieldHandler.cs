/*
 * Keeps a six-character PIN in a hidden TMP input field and mirrors it into six visual character
 * cells. Every change to the hidden text runs through one path: the text is cut to its longest
 * valid prefix (two letters, then four digits), uppercased, written into the cells, and the visual
 * caret is moved to the first empty cell. When all six cells are filled, the field is deactivated
 * and OnLastCharEntered is raised. Keyboard callbacks (CharInvoked, BackSpace) assign the hidden
 * field's text, which sends them through that same path. Awake waits for the state singletons
 * before it attaches any listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using BelvoTo.Utilities;

namespace Pelberia.Common
{
    public class PinInputFieldHandler : MonoBehaviour, VRKeyboardUserState.ICallbackHandler
    {
        /// <summary>
        /// Raised when the filtered text fills every cell; PinPrompt subscribes to it to send the
        /// PIN.
        /// </summary>
        public event Action OnLastCharEntered;
        
        /// <summary>
        /// The six cells in display order; indices 0 and 1 accept letters and indices 2 to 5 accept
        /// digits, as enforced by ValidateCurrentInput.
        /// </summary>
        [SerializeField] private PinInputChar _firstInputchar;
        [SerializeField] private PinInputChar _secondInputChar;
        [SerializeField] private PinInputChar _thirdInputChar;
        [SerializeField] private PinInputChar _fourthInputChar;
        [SerializeField] private PinInputChar _fifthInputChar;
        [SerializeField] private PinInputChar _sixthInputChar;
        /// <summary>
        /// Holds the real PIN text; the cells only display it.
        /// </summary>
        [SerializeField] private TMP_InputField _hiddenInputField;

        private PlatformState _platformState;
        /// <summary>
        /// Fetched only when the platform is VR, so it stays null elsewhere; this is why
        /// OnHiddenInputFieldChanged reaches it with ?.
        /// </summary>
        private VrKeyboardState _vrKeyboardState;
        private VRKeyboardUserState _vrKeyboardUserState;
        
        /// <summary>
        /// Built lazily from the serialized fields on first access, so the order in this
        /// initializer defines which cell each index maps to.
        /// </summary>
        private PinInputChar[] PinInputChars
        {
            get
            {
                if (_pinInputChars == null)
                {
                    _pinInputChars = new PinInputChar[]
                    {
                        _firstInputchar, _secondInputChar, _thirdInputChar, _fourthInputChar, _fifthInputChar,
                        _sixthInputChar
                    };
                }

                return _pinInputChars;
            }
        }
        
        private PinInputChar[] _pinInputChars;
        /// <summary>
        /// Index of the focused cell, kept in the range 0 to 5 by NavigateVisualCaret's clamp.
        /// </summary>
        private int _caretIndex;

        /// <summary>
        /// The listeners are attached only after the awaited state lookup, so text changes made
        /// before then bypass the filtering.
        /// </summary>
        private async void Awake()
        {
            await InitializeStateHolders();
            
            _hiddenInputField.onValueChanged.AddListener(OnHiddenInputFieldChanged);
            _hiddenInputField.onSelect.AddListener(_ => { FixCaretOnSelect(); });
            _hiddenInputField.onDeselect.AddListener(_ => { OnInputFieldDeselected(); });
        }

        /// <summary>
        /// Moves the caret and the selection to the end so that typing always appends, then focuses
        /// only the cell at _caretIndex.
        /// </summary>
        private void FixCaretOnSelect()
        {
            _hiddenInputField.caretPosition = _hiddenInputField.text.Length;
            _hiddenInputField.selectionAnchorPosition = _hiddenInputField.caretPosition;
            _hiddenInputField.selectionFocusPosition = _hiddenInputField.caretPosition;

            for (int i = 0; i < _pinInputChars.Length; i++)
            {
                _pinInputChars[i].SetFocused(i == _caretIndex);
            }
        }

        private void OnInputFieldDeselected()
        {
            foreach (PinInputChar pinInputChar in _pinInputChars)
            {
                pinInputChar.SetFocused(false);
            }
        }

        private void OnEnable()
        {
            ClearPin(true);
        }

        private async Task InitializeStateHolders()
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            if (_platformState.IsVR)
            {
                _vrKeyboardState = await SynergyStateManager.GetSingletonAsync<VrKeyboardState>(this);
            }
        }
        
        private void OnDestroy()
        {
            _hiddenInputField.onValueChanged.RemoveAllListeners();
            _hiddenInputField.onSelect.RemoveAllListeners();
            
            SynergyStateManager.ClearAllSubscriptions<PinInputFieldHandler>(this);
            CoroutineRunner.StopAllCoroutines(this);
        }
        
        /// <summary>
        /// Example: input "ab12x9" is filtered to "ab12" because 'x' at index 4 is not a digit.
        /// That text is written back silently and the VR keyboard display is refreshed. "AB12" then
        /// fills cells 0 to 3, cells 4 and 5 are cleared, and the caret moves to 4.
        /// </summary>
        private void OnHiddenInputFieldChanged(string input)
        {
            string filtered = GetFilteredInput(input);
            if (filtered != input)
            {
                // SetTextWithoutNotify keeps this write from re-entering this handler through
                // onValueChanged.
                _hiddenInputField.SetTextWithoutNotify(filtered);
                _vrKeyboardState?.CallbackHandler.RefreshInputField(_hiddenInputField);
            }
            // Only the cells receive uppercase; the hidden text keeps its case, which is why
            // GetPin uppercases again.
            filtered = filtered.ToUpper();
            
            for (int i = 0; i < PinInputChars.Length; i++)
            {
                if (i < filtered.Length)
                {
                    PinInputChars[i].SetCharacter(filtered[i]);
                }
                else
                {
                    PinInputChars[i].Clear();
                }
            }

            // The filter caps the length at six, so this branch runs exactly when every cell is
            // filled.
            if (filtered.Length < PinInputChars.Length)
            {
                _caretIndex = filtered.Length; 
                NavigateVisualCaret(_caretIndex, false);
            }
            else
            {
                OnEnteredLastInputField();
            }
        }

        /// <summary>
        /// Pins the caret to the end every frame, so the hidden field always appends; edits in the
        /// middle go through the visual caret index instead.
        /// </summary>
        private void Update()
        {
            if (_hiddenInputField == null)
            {
                return;
            }
            
            if (_hiddenInputField.caretPosition != _hiddenInputField.text.Length)
            {
                _hiddenInputField.caretPosition = _hiddenInputField.text.Length;
            }
        }

        /// <summary>
        /// The clamp turns index 6 into 5, so one cell always stays focused. With deleteAction, the
        /// character at the caret is removed and the change path is called directly, because
        /// SetTextWithoutNotify fires no event.
        /// </summary>
        private void NavigateVisualCaret(int index, bool deleteAction)
        {
            _caretIndex = Mathf.Clamp(index, 0, PinInputChars.Length - 1);

            for (int i = 0; i < PinInputChars.Length; i++)
            {
                PinInputChars[i].SetFocused(i == _caretIndex);
            }
            
            if (deleteAction && _caretIndex < _hiddenInputField.text.Length)
            {
                string newText = _hiddenInputField.text.Remove(_caretIndex, 1);
                _hiddenInputField.SetTextWithoutNotify(newText);
                OnHiddenInputFieldChanged(newText);
            }
        }

        /// <summary>
        /// Deactivating the field and clearing the EventSystem selection drops focus, so further
        /// keystrokes stop reaching the field before listeners are notified.
        /// </summary>
        private void OnEnteredLastInputField()
        {
            _hiddenInputField.DeactivateInputField(false);
            EventSystem.current.SetSelectedGameObject(null);
            OnLastCharEntered?.Invoke();
        }

        /// <summary>
        /// Example: "ab1234" becomes "AB-1234"; text shorter than two characters gets no hyphen; a
        /// missing field yields an empty string.
        /// </summary>
        public string GetPin(bool insertHyphen = true)
        {
            if (_hiddenInputField == null)
            {
                return "";
            }
            
            string pin = _hiddenInputField.text.ToUpper();
            if (insertHyphen && pin.Length >= 2)
            {
                pin = pin.Insert(2, "-");
            }

            return pin;
        }

        /// <summary>
        /// Clears the text silently, so no change event runs; the cells and caret are reset by hand
        /// instead.
        /// </summary>
        public void ClearPin(bool reActivateKeyboard)
        {
            _hiddenInputField.SetTextWithoutNotify("");
            
            foreach (PinInputChar inputChar in PinInputChars)
            {
                inputChar.Clear();
            }
            _caretIndex = 0;
            
            PinInputChars[0].SetFocused(true);
            if (reActivateKeyboard)
            {
                // Activation is deferred to the end of the frame through a coroutine owned by this
                // object, which OnDestroy stops.
                CoroutineRunner.StartCoroutine(ActivateDelayed(), this);
            }
        }
        
        private IEnumerator ActivateDelayed()
        {
            yield return new WaitForEndOfFrame();
            _hiddenInputField.ActivateInputField(); 
        }
        
        /// <summary>
        /// Moves only the visual focus and leaves the text untouched; an index above 5 logs an
        /// error and changes nothing.
        /// </summary>
        public void SelectPinChar(int index)
        {
            if (index > PinInputChars.Length - 1)
            {
                Debug.LogError($"No Pin Input Char with the index {index} available.");
                return;
            }
            _caretIndex = index;

            for (int i = 0; i < PinInputChars.Length; i++)
            {
                PinInputChars[i].SetFocused(i == index);
            }
        }

        /// <summary>
        /// Returns the started sequences so the caller can kill them later.
        /// </summary>
        public List<Sequence> ActivateInputFieldOutline(float fadeDuration)
        {
            List<Sequence> sequences = new List<Sequence>();
            foreach (PinInputChar pinChar in PinInputChars)
            {
                Sequence sequence = pinChar.StartFadeOutline(fadeDuration);
                sequences.Add(sequence);
            }

            return sequences;
        }
        
        public void ResetPinInputCharOutlineColors()
        {
            foreach (PinInputChar pinInputChar in PinInputChars)
            {
                pinInputChar.SetInputOutlineAlpha(0.0f);
            }
        }

        /// <summary>
        /// Stops at the first invalid character rather than skipping it, and at six characters.
        /// Example: "1AB" yields "" because index 0 needs a letter.
        /// </summary>
        private string GetFilteredInput(string input)
        {
            string filteredInput = "";
            for (int i = 0; i < PinInputChars.Length; i++)
            {
                if (i >= input.Length || !ValidateCurrentInput(input[i], i))
                {
                    break;
                }
                filteredInput += input[i];
            }

            return filteredInput;
        }

        /// <summary>
        /// char.IsLetter and char.IsDigit accept any Unicode letter or decimal digit, not just
        /// ASCII.
        /// </summary>
        private bool ValidateCurrentInput(char c, int index)
        {
            if (index < 0 || index >= PinInputChars.Length)
            {
                return false;
            }

            if (index < 2)
            {
                return char.IsLetter(c);
            }

            return char.IsDigit(c);
        }

        public void SetInput(string text)
        {
        }

        /// <summary>
        /// Assigning .text, unlike SetTextWithoutNotify, fires onValueChanged, so the filtered
        /// keyboard text flows into the cells through OnHiddenInputFieldChanged.
        /// </summary>
        public void CharInvoked(char character)
        {
            // The keyboard calls this on the handler of the user it types for, its current focus.
            string currentText = _vrKeyboardState.CurrentFocus.Value.Behaviour.Value.InputField.text;
            string filteredText = GetFilteredInput(currentText);
            string newText = filteredText.ToUpper();

            _hiddenInputField.text = newText;
        }

        /// <summary>
        /// Removes the character at the caret, or the last character if the caret is past the end.
        /// Example: "AB12" with the caret at 4 removes index 3 and leaves "AB1"; the change path
        /// then sets the caret to 3.
        /// </summary>
        public void BackSpace()
        {
            string text = _hiddenInputField.text;
            if (text.Length > 0)
            {
                int removeIndex = Mathf.Min(_caretIndex, text.Length - 1);
                string newText = text.Remove(removeIndex, 1);
                _hiddenInputField.text = newText;
            }
        }

        /// <summary>
        /// Clearing the keyboard's focus ends input for this handler.
        /// </summary>
        public void Submit()
        {
            _vrKeyboardState.CurrentFocus.Set(null);
        }
    }
}
