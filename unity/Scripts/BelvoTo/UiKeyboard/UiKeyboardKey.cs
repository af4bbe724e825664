/*
 * Each key carries a type and, for character keys, a string; code that builds the keyboard can
 * fill them in through Set, and a null character is stored as empty. The click listener is added
 * in Awake, and a press looks up the nearest parent UiKeyboard and hands it this key, doing
 * nothing when no keyboard is above it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.UiKeyboard
{
    /// <summary>A key of the on-screen keyboard; pressing its button sends it to the keyboard it belongs to.</summary>
    [RequireComponent(typeof(Button))]
    public class UiKeyboardKey : MonoBehaviour
    {
        public enum KeyType
        {
            Character,
            Space,
            Backspace,
            Enter,
            Shift,
        }

        [SerializeField] private KeyType _type = KeyType.Character;
        [SerializeField] private string _character = "";

        public KeyType Type => _type;

        public string Character => _character;

        internal void Set(KeyType type, string character)
        {
            _type = type;
            _character = character ?? "";
        }

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnPressed);
        }

        private void OnPressed()
        {
            global::UiKeyboard keyboard = GetComponentInParent<global::UiKeyboard>();
            if (keyboard != null) keyboard.KeyPressed(this);
        }
    }
}
