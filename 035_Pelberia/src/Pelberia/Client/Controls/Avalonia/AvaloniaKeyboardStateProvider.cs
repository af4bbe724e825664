/*
 * Tracks which keys are held in a concurrent map from key to pressed flag. It answers queries
 * about a single key, all held keys and the modifiers among them. Reset forgets every key.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Input;
using Pelberia.Client.Skia.Services;
using Key = Avalonia.Input.Key;

namespace Pelberia.Client.Controls.Avalonia;

public class AvaloniaKeyboardStateProvider : IAvaloniaKeyboardStateProvider, IKeyboardStateProvider
{
    private readonly ConcurrentDictionary<Key, bool> _keyStates = new();

    public void SetKeyStatus(Key key, bool isPressed)
    {
        _keyStates[key] = isPressed;
    }

    public bool GetKeyStatus(Key key)
    {
        // A key never set, or last set to released, reads as not pressed.
        return _keyStates.TryGetValue(key, out var status) && status;
    }

    public IEnumerable<Key> GetAllPressedKeys()
    {
        // Lazy: each enumeration reads the map as it is at that moment.
        return _keyStates.Where(s => s.Value).Select(s => s.Key);
    }

    /// <summary>
    /// The modifiers among the keys held now.
    /// </summary>
    public ModifierKeys GetCurrentModifiers()
    {
        // OR-ing per-key flags merges left and right variants into one modifier.
        return GetAllPressedKeys()
            .Aggregate(KeyModifiers.None, (modifiers, key) => modifiers | key.GetModifierFromKey())
            .ToModifiers();
    }

    public void Reset()
    {
        _keyStates.Clear();
    }
}
