/*
 * Keeps the keyboard's target in two fields: _user, set only by OnFocusChanged from the published
 * VrKeyboardState focus, and _field, polled each frame by Update while no user holds the focus. A
 * user therefore takes precedence over a field: FocusedField reports null while _user is set, and
 * the key methods TypeCharacter, BackSpace and Submit, which the keyboard calls, check _user
 * first. The target changes made here go through ShowKeyboard, which re-inits the keyboard, resets
 * its preview and shows or hides it. Awake builds the keyboard when none is assigned and creates
 * the state, and the other methods rely on both.
 */
using System.Linq;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BelvoTo.UiKeyboard
{
    /// <summary>
    /// Opens the on-screen keyboard for whoever wants typing: a keyboard user that took the focus through
    /// VrKeyboardState, or else the input field that has the focus. For a user, each key goes to its handler
    /// with the whole text; for a field, the key edits the field's text (its change listeners hear it).
    /// </summary>
    public class KeyboardManager : MonoBehaviour, VrKeyboardState.ICallbackHandler
    {
        [SerializeField] private global::UiKeyboard _keyboard;

        /// <summary>
        /// Created and published in Awake and unpublished in OnDestroy; its CurrentFocus is where
        /// _user comes from.
        /// </summary>
        private VrKeyboardState _keyboardState;
        private VRKeyboardUserState _user;
        private TMP_InputField _field;

        /// <summary>
        /// While a keyboard user holds the focus this reports null, even if _field still refers to
        /// a field.
        /// </summary>
        public TMP_InputField FocusedField => _user == null ? _field : null;

        private void Awake()
        {
            if (_keyboard == null)
            {
                _keyboard = global::UiKeyboard.Build(transform);
            }
            _keyboardState = new VrKeyboardState { CallbackHandler = this };
            _keyboardState.Publish();
            // OnFocusChanged is tied to CurrentFocus, which GiveMeFocus and the parameterless
            // ReleaseFocus set.
            SynergyStateManager.Subscribe(this, OnFocusChanged, _keyboardState.CurrentFocus);
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
            _keyboardState.UnPublish();
        }

        private void Update()
        {
            // While a user holds the focus, focused fields are not looked for at all.
            if (_user != null) return;
            TMP_InputField focused = FindFocusedField();
            // Only a change of focused field reaches ShowKeyboard, so the keyboard is not
            // re-initialised every frame; when the field loses focus, focused is null and the
            // keyboard hides.
            if (focused == _field) return;
            _field = focused;
            ShowKeyboard(_field != null, false, _field != null ? _field.text : "");
        }

        /// <summary>The keyboard stops typing into the field; with deselect the event system's selection goes too.</summary>
        public void ReleaseFocus(TMP_InputField inputField, bool deselect = false)
        {
            if (inputField == null) return;
            inputField.DeactivateInputField();
            if (deselect && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == inputField.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            // Only the field being typed into hides the keyboard; releasing any other field just
            // deactivates it.
            if (_field == inputField)
            {
                _field = null;
                ShowKeyboard(false, false, "");
            }
        }

        public void GiveMeFocus(VRKeyboardUserState user)
        {
            _keyboardState.CurrentFocus.Set(user);
        }

        public void ReleaseFocus()
        {
            _keyboardState.CurrentFocus.Set(null);
            if (_field != null) ReleaseFocus(_field);
        }

        public void RefreshInputField(TMP_InputField inputField)
        {
            // The preview follows only the current target: the polled field or the user's own
            // input field.
            if (inputField != null && (inputField == _field || inputField == _user?.Behaviour.Value?.InputField))
            {
                _keyboard.ShowPreview(inputField.text);
            }
        }

        internal void TypeCharacter(char character)
        {
            if (_user != null)
            {
                // The user's text is rebuilt on each key, e.g. "ab" plus 'c' gives "abc", and
                // stored in CurrentTextInput so the next key builds on it.
                string text = UserText() + character;
                _user.CurrentTextInput.Set(text);
                _user.CallbackHandler?.CharInvoked(character);
                _user.CallbackHandler?.SetInput(text);
                _keyboard.ShowPreview(text);
                return;
            }
            if (_field == null) return;
            // A characterLimit of 0 or less means no limit; with limit 10 and 10 characters typed,
            // the key is dropped.
            if (_field.characterLimit > 0 && _field.text.Length >= _field.characterLimit) return;
            _field.text += character;
            _keyboard.ShowPreview(_field.text);
        }

        internal void BackSpace()
        {
            if (_user != null)
            {
                string text = UserText();
                // On empty text the handler is still told of the backspace, with the empty text.
                if (text.Length > 0) text = text.Substring(0, text.Length - 1);
                _user.CurrentTextInput.Set(text);
                _user.CallbackHandler?.BackSpace();
                _user.CallbackHandler?.SetInput(text);
                _keyboard.ShowPreview(text);
                return;
            }
            if (_field == null || _field.text.Length == 0) return;
            _field.text = _field.text.Substring(0, _field.text.Length - 1);
            _keyboard.ShowPreview(_field.text);
        }

        internal void Submit()
        {
            if (_user != null)
            {
                // ReleaseFocus can change _user through OnFocusChanged, so the user is read from
                // this local.
                VRKeyboardUserState user = _user;
                user.CallbackHandler?.Submit();
                // With no behaviour, the keyboard closes on submit.
                if (user.Behaviour.Value == null || user.Behaviour.Value.CloseKeyboardOnSubmit)
                {
                    ReleaseFocus();
                }
                return;
            }
            if (_field == null) return;
            // The field's submit listeners run inside OnSubmit and may change _field, so the field
            // is kept in a local.
            TMP_InputField field = _field;
            field.OnSubmit(null);
            ReleaseFocus(field);
        }

        private void OnFocusChanged()
        {
            _user = _keyboardState.CurrentFocus.Value;
            if (_user == null)
            {
                _field = null;
                ShowKeyboard(false, false, "");
                return;
            }
            KeyboardBehaviour behaviour = _user.Behaviour.Value;
            // Shift starts on only when the behaviour asks for it; the preview starts from the
            // user's current text.
            ShowKeyboard(true, behaviour != null && behaviour.OpenWithShiftEnabled, UserText());
        }

        private string UserText()
        {
            // A valid CurrentTextInput takes precedence over the input field's text; with neither,
            // the text is empty.
            if (_user.CurrentTextInput.Valid) return _user.CurrentTextInput.Value ?? "";
            return _user.Behaviour.Value?.InputField?.text ?? "";
        }

        private void ShowKeyboard(bool show, bool shift, string text)
        {
            // Init runs when hiding too, so shift and the preview are reset on every change.
            _keyboard.Init(this, shift);
            _keyboard.ShowPreview(text);
            _keyboard.gameObject.SetActive(show);
        }

        private static TMP_InputField FindFocusedField()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            TMP_InputField selectedField = selected != null ? selected.GetComponent<TMP_InputField>() : null;
            // The event system's selection is tried first; otherwise every TMP_InputField in the
            // scene is searched for one that is focused.
            if (selectedField != null && selectedField.isFocused) return selectedField;
            return FindObjectsOfType<TMP_InputField>().FirstOrDefault(field => field.isFocused);
        }
    }
}
