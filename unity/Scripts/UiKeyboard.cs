/*
 * Builds and runs an on-screen keyboard. Build creates the key hierarchy, and each key carries a
 * UiKeyboardKey. Init must be called with a KeyboardManager before any key press, because
 * KeyPressed forwards characters, backspace and submit to it without a null check. Shift is a
 * one-shot toggle that is cleared after the next character key.
 */
using System.Collections.Generic;
using BelvoTo.UiKeyboard;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen keyboard: its keys send what they stand for to the keyboard manager, Shift puts the next
/// letter in upper case, and the preview shows the text being typed.
/// </summary>
public class UiKeyboard : MonoBehaviour
{
    /// <summary>
    /// Each character of these rows becomes one key, alongside the four special keys; there are no
    /// punctuation keys.
    /// </summary>
    private static readonly string[] Rows = { "1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm" };

    [SerializeField] private TMP_Text _preview;

    private KeyboardManager _manager;

    public bool Shift { get; private set; }

    public void Init(KeyboardManager manager, bool shift)
    {
        _manager = manager;
        Shift = shift;
    }

    public void ShowPreview(string text)
    {
        if (_preview != null) _preview.text = text ?? "";
    }

    internal void KeyPressed(UiKeyboardKey key)
    {
        switch (key.Type)
        {
            case UiKeyboardKey.KeyType.Shift:
                Shift = !Shift;
                return;
            case UiKeyboardKey.KeyType.Character:
                // Upper-casing applies to the whole string and changes nothing for digits, but
                // Shift is still cleared afterwards.
                string character = Shift ? key.Character.ToUpperInvariant() : key.Character;
                Shift = false;
                // A key whose string holds several characters sends them one at a time.
                foreach (char c in character)
                {
                    _manager.TypeCharacter(c);
                }
                return;
            case UiKeyboardKey.KeyType.Space:
                _manager.TypeCharacter(' ');
                return;
            case UiKeyboardKey.KeyType.Backspace:
                _manager.BackSpace();
                return;
            case UiKeyboardKey.KeyType.Enter:
                _manager.Submit();
                return;
        }
    }

    /// <summary>Builds the keyboard's layout (the keyboard prefab's): a preview and rows of keys, named Key_&lt;label&gt;.</summary>
    internal static UiKeyboard Build(Transform parent)
    {
        var root = new GameObject("UiKeyboard", typeof(RectTransform));
        // The root starts inactive, so its components are all added before any of them gets Awake
        // or OnEnable; it stays inactive until someone activates it.
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        // A Canvas of its own with sorting order 900 draws the keyboard above canvases with a
        // lower order.
        root.AddComponent<Canvas>().sortingOrder = 900;
        UiKeyboard keyboard = root.AddComponent<UiKeyboard>();

        var preview = new GameObject("Preview", typeof(RectTransform));
        preview.transform.SetParent(root.transform, false);
        keyboard._preview = preview.AddComponent<TextMeshProUGUI>();

        var keys = new List<(string label, UiKeyboardKey.KeyType type, string character)>();
        foreach (string row in Rows)
        {
            // Labels are upper case while the typed character is not; "q" gets the label "Q" and
            // the object Key_Q but types "q".
            foreach (char c in row) keys.Add((c.ToString().ToUpperInvariant(), UiKeyboardKey.KeyType.Character, c.ToString()));
        }
        keys.Add(("Shift", UiKeyboardKey.KeyType.Shift, ""));
        // KeyPressed ignores this " " character and types ' ' directly for the Space type.
        keys.Add(("Space", UiKeyboardKey.KeyType.Space, " "));
        keys.Add(("Backspace", UiKeyboardKey.KeyType.Backspace, ""));
        keys.Add(("Enter", UiKeyboardKey.KeyType.Enter, ""));

        var keyParent = new GameObject("Keys", typeof(RectTransform));
        keyParent.transform.SetParent(root.transform, false);
        foreach (var (label, type, character) in keys)
        {
            var keyObject = new GameObject("Key_" + label, typeof(RectTransform));
            keyObject.transform.SetParent(keyParent.transform, false);
            keyObject.AddComponent<Image>();
            keyObject.AddComponent<Button>();
            var text = new GameObject("Text", typeof(RectTransform));
            text.transform.SetParent(keyObject.transform, false);
            text.AddComponent<TextMeshProUGUI>().text = label;
            keyObject.AddComponent<UiKeyboardKey>().Set(type, character);
        }
        return keyboard;
    }
}
