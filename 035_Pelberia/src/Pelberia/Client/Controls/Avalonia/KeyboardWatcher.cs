/*
 * Wraps Avalonia key events in extended args filled from a shared key-state provider, then records
 * the key's new state. The args are built before the state is updated, so they describe the
 * keyboard as it was before the event.
 */
using System.Linq;
using Avalonia.Input;

namespace Pelberia.Client.Controls.Avalonia;

public class KeyEventArgsEx : KeyEventArgs
{
    public bool IsKeyUp { get; set; }
    public bool IsRepeat { get; set; }
    public System.Collections.Generic.IEnumerable<Key> AllPressedKeys { get; set; }
}

public class KeyboardWatcher
{
    private readonly IAvaloniaKeyboardStateProvider _keyboardStateProvider;

    public KeyboardWatcher(IAvaloniaKeyboardStateProvider keyboardStateProvider)
    {
        _keyboardStateProvider = keyboardStateProvider;
    }

    public KeyEventArgsEx ProcessKeyUp(KeyEventArgs e)
    {
        var eventArgs = GetArgs(e, isKeyUp: true);
        _keyboardStateProvider.SetKeyStatus(e.Key, false);
        return eventArgs;
    }

    public KeyEventArgsEx ProcessKeyDown(KeyEventArgs e)
    {
        // Building first makes IsRepeat true only when the key was already down, as on a held
        // key's second key-down.
        var eventArgs = GetArgs(e, isKeyUp: false);
        _keyboardStateProvider.SetKeyStatus(e.Key, true);
        return eventArgs;
    }

    private KeyEventArgsEx GetArgs(KeyEventArgs e, bool isKeyUp)
    {
        // AllPressedKeys is copied into a list so later state changes do not alter these args.
        var eventArgs = new KeyEventArgsEx
        {
            Key = e.Key,
            KeyModifiers = e.KeyModifiers,
            AllPressedKeys = _keyboardStateProvider.GetAllPressedKeys().ToList(),
            IsKeyUp = isKeyUp,
            IsRepeat = _keyboardStateProvider.GetKeyStatus(e.Key),
            Source = e.Source
        };

        if (eventArgs.Handled)
        {
            e.Handled = true;
        }

        return eventArgs;
    }

    public void Reset()
    {
        _keyboardStateProvider.Reset();
    }
}
