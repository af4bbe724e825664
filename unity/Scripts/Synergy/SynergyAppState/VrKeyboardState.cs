using Synergy.StateManager;
using TMPro;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The on-screen keyboard as the other scripts see it: who it types for (CurrentFocus, a keyboard user, or
    /// null for the input field that has the focus) and what they may ask of it.
    /// </summary>
    public class VrKeyboardState : StateHolder<VrKeyboardState>
    {
        public interface ICallbackHandler
        {
            /// <summary>Makes the user the one the keyboard types for.</summary>
            void GiveMeFocus(VRKeyboardUserState user);

            /// <summary>The keyboard stops typing for its user or field and closes.</summary>
            void ReleaseFocus();

            /// <summary>The field's text was changed by its owner; the keyboard shows it again.</summary>
            void RefreshInputField(TMP_InputField inputField);
        }

        public StateField<VRKeyboardUserState> CurrentFocus = new StateField<VRKeyboardUserState>(null);

        public ICallbackHandler CallbackHandler { get; set; }
    }

    /// <summary>
    /// A script the keyboard can type for: its keyboard settings, the text typed so far, and the handler that
    /// hears each key and the whole text.
    /// </summary>
    public class VRKeyboardUserState : StateHolder<VRKeyboardUserState>
    {
        public interface ICallbackHandler
        {
            /// <summary>The whole text after a key.</summary>
            void SetInput(string text);

            void CharInvoked(char character);

            void BackSpace();

            void Submit();
        }

        public StateField<KeyboardBehaviour> Behaviour = new StateField<KeyboardBehaviour>(null);

        /// <summary>The text typed so far; until set, the text of Behaviour's input field.</summary>
        public StateField<string> CurrentTextInput = new StateField<string>();

        public ICallbackHandler CallbackHandler { get; set; }
    }

    public enum KeyboardType
    {
        Full,
        Simple,
    }

    /// <summary>How the keyboard behaves for a user: the field it mirrors, its layout, shift at open, and whether Enter closes it.</summary>
    public class KeyboardBehaviour
    {
        public TMP_InputField InputField;
        public KeyboardType KeyboardType = KeyboardType.Full;
        public bool OpenWithShiftEnabled;
        public bool CloseKeyboardOnSubmit = true;
    }
}
