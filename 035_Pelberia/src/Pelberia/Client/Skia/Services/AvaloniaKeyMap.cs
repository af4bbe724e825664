/*
 * Translates keyboard input between Avalonia key types and the application's own Key, ModifierKeys
 * and HotKey types, in both directions. Forward lookups go through two private tables: the main
 * table first, then the function-key table. Anything missing from both becomes Key.None. Reverse
 * lookups scan the same tables by value. That costs a linear pass, and where two Avalonia keys
 * share one target, only one of them comes back. Both ToKey and TryGetAvaloniaKey read
 * HotKey.Configuration.BackspaceCoercedKey, so changing that setting changes what each of them
 * produces.
 */
using System.Collections.Immutable;
using Avalonia.Input;
using Pelberia.Client.Controls.Avalonia;
using Serilog;

namespace Pelberia.Client.Skia.Services;

#pragma warning disable S125

/// <summary>
/// Holds only static lookup tables and extension methods, with no per-instance state; nothing here
/// modifies the private tables after they are initialized.
/// </summary>
public static class AvaloniaKeyMap
{
    /// <summary>
    /// Covers F1 through F12 only. ToKey consults this table only after the main table misses, and
    /// TryGetAvaloniaKey also searches it second.
    /// </summary>
    private static readonly Dictionary<Avalonia.Input.Key, Key> fKeys = new()
    {
        { Avalonia.Input.Key.F1, Key.F1 },
        { Avalonia.Input.Key.F2, Key.F2 },
        { Avalonia.Input.Key.F3, Key.F3 },
        { Avalonia.Input.Key.F4, Key.F4 },
        { Avalonia.Input.Key.F5, Key.F5 },
        { Avalonia.Input.Key.F6, Key.F6 },
        { Avalonia.Input.Key.F7, Key.F7 },
        { Avalonia.Input.Key.F8, Key.F8 },
        { Avalonia.Input.Key.F9, Key.F9 },
        { Avalonia.Input.Key.F10, Key.F10 },
        { Avalonia.Input.Key.F11, Key.F11 },
        { Avalonia.Input.Key.F12, Key.F12 },
    };

    /// <summary>
    /// Main forward table; any Avalonia key not listed here or in the function-key table, such as
    /// CapsLock, converts to Key.None. Both OemBackslash and OemPipe map to Key.Backslash, so
    /// converting Key.Backslash back yields whichever of the two the reverse scan meets first.
    /// </summary>
    private static readonly Dictionary<Avalonia.Input.Key, Key> keys = new()
    {
        { Avalonia.Input.Key.OemOpenBrackets, Key.LeftSquareBracket },
        { Avalonia.Input.Key.OemCloseBrackets, Key.RightSquareBracket },
        { Avalonia.Input.Key.OemBackslash, Key.Backslash },
        { Avalonia.Input.Key.OemPeriod, Key.Period },
        { Avalonia.Input.Key.OemComma, Key.Comma },
        { Avalonia.Input.Key.OemSemicolon, Key.Semicolon },
        { Avalonia.Input.Key.OemQuestion, Key.ForwardSlash },
        { Avalonia.Input.Key.Up, Key.UpArrow },
        { Avalonia.Input.Key.Down, Key.DownArrow },
        { Avalonia.Input.Key.Delete, Key.Delete },
        { Avalonia.Input.Key.Left, Key.LeftArrow },
        { Avalonia.Input.Key.Right, Key.RightArrow },
        { Avalonia.Input.Key.PageUp, Key.PageUp },
        { Avalonia.Input.Key.PageDown, Key.PageDown },
        { Avalonia.Input.Key.Home, Key.Home },
        { Avalonia.Input.Key.End, Key.End },
        { Avalonia.Input.Key.Insert, Key.Insert },
        { Avalonia.Input.Key.Add, Key.NumPadPlus },
        { Avalonia.Input.Key.Subtract, Key.NumPadMinus },
        { Avalonia.Input.Key.Multiply, Key.NumPadStar },
        { Avalonia.Input.Key.Back, Key.Backspace },
        { Avalonia.Input.Key.Tab, Key.Tab },
        { Avalonia.Input.Key.Escape, Key.Escape },
        { Avalonia.Input.Key.Enter, Key.Enter },
        { Avalonia.Input.Key.Space, Key.Space },
        { Avalonia.Input.Key.R, Key.R },
        { Avalonia.Input.Key.S, Key.S },
        { Avalonia.Input.Key.M, Key.M },
        { Avalonia.Input.Key.N, Key.N },
        { Avalonia.Input.Key.I, Key.I },
        { Avalonia.Input.Key.O, Key.O },
        { Avalonia.Input.Key.U, Key.U },
        { Avalonia.Input.Key.D, Key.D },
        { Avalonia.Input.Key.T, Key.T },
        { Avalonia.Input.Key.W, Key.W },
        { Avalonia.Input.Key.Q, Key.Q },
        { Avalonia.Input.Key.E, Key.E },
        { Avalonia.Input.Key.Y, Key.Y },
        { Avalonia.Input.Key.P, Key.P },
        { Avalonia.Input.Key.A, Key.A },
        { Avalonia.Input.Key.F, Key.F },
        { Avalonia.Input.Key.G, Key.G },
        { Avalonia.Input.Key.H, Key.H },
        { Avalonia.Input.Key.J, Key.J },
        { Avalonia.Input.Key.K, Key.K },
        { Avalonia.Input.Key.L, Key.L },
        { Avalonia.Input.Key.Z, Key.Z },
        { Avalonia.Input.Key.X, Key.X },
        { Avalonia.Input.Key.C, Key.C },
        { Avalonia.Input.Key.V, Key.V },
        { Avalonia.Input.Key.B, Key.B },
        { Avalonia.Input.Key.D0, Key.D0 },
        { Avalonia.Input.Key.D1, Key.D1 },
        { Avalonia.Input.Key.D2, Key.D2 },
        { Avalonia.Input.Key.D3, Key.D3 },
        { Avalonia.Input.Key.D4, Key.D4 },
        { Avalonia.Input.Key.D5, Key.D5 },
        { Avalonia.Input.Key.D6, Key.D6 },
        { Avalonia.Input.Key.D7, Key.D7 },
        { Avalonia.Input.Key.D8, Key.D8 },
        { Avalonia.Input.Key.D9, Key.D9 },
        { Avalonia.Input.Key.NumPad0, Key.NumPad0 },
        { Avalonia.Input.Key.NumPad1, Key.NumPad1 },
        { Avalonia.Input.Key.NumPad2, Key.NumPad2 },
        { Avalonia.Input.Key.NumPad3, Key.NumPad3 },
        { Avalonia.Input.Key.NumPad4, Key.NumPad4 },
        { Avalonia.Input.Key.NumPad5, Key.NumPad5 },
        { Avalonia.Input.Key.NumPad6, Key.NumPad6 },
        { Avalonia.Input.Key.NumPad7, Key.NumPad7 },
        { Avalonia.Input.Key.NumPad8, Key.NumPad8 },
        { Avalonia.Input.Key.NumPad9, Key.NumPad9 },
        { Avalonia.Input.Key.Decimal, Key.NumPadPeriod },
        { Avalonia.Input.Key.Divide, Key.NumPadSlash },
        { Avalonia.Input.Key.LeftAlt, Key.LeftAlt },
        { Avalonia.Input.Key.RightAlt, Key.RightAlt },
        { Avalonia.Input.Key.LeftCtrl, Key.LeftCtrl },
        { Avalonia.Input.Key.RightCtrl, Key.RightCtrl },
        { Avalonia.Input.Key.LeftShift, Key.LeftShift },
        { Avalonia.Input.Key.RightShift, Key.RightShift },
        { Avalonia.Input.Key.LWin, Key.LWin },
        { Avalonia.Input.Key.RWin, Key.RWin },
        { Avalonia.Input.Key.OemPlus, Key.Plus },
        { Avalonia.Input.Key.OemMinus, Key.Minus },
        { Avalonia.Input.Key.OemTilde, Key.Grave },
        { Avalonia.Input.Key.OemPipe, Key.Backslash },
        { Avalonia.Input.Key.OemQuotes, Key.Quotes },
        { Avalonia.Input.Key.MediaPlayPause, Key.MediaPlayPause },
        { Avalonia.Input.Key.MediaPreviousTrack, Key.MediaPreviousTrack },
        { Avalonia.Input.Key.MediaNextTrack, Key.MediaNextTrack },
    };

    /// <summary>
    /// Maps each single Avalonia modifier flag to its ModifierKeys counterpart, with Meta paired to
    /// Cmd; ToAvaloniaModifiers goes the other way only on OSX.
    /// </summary>
    public static readonly ImmutableDictionary<KeyModifiers, ModifierKeys> AvnModifiersToModifiersMap =
        new Dictionary<KeyModifiers, ModifierKeys>
        {
            { KeyModifiers.Control, ModifierKeys.Ctrl },
            { KeyModifiers.Shift, ModifierKeys.Shift },
            { KeyModifiers.Alt, ModifierKeys.Alt },
            { KeyModifiers.Meta, ModifierKeys.Cmd },
        }.ToImmutableDictionary();

    /// <summary>
    /// Builds a HotKey from a key event. When allPressedKeys is given, each entry is converted with
    /// ToKey, so any unmapped key in it appears as Key.None in the list; when it is null, the
    /// HotKey receives null rather than an empty list.
    /// </summary>
    public static HotKey ToHotKey(this KeyEventArgs e, bool isUp, bool isRepeat = false,
        IEnumerable<Avalonia.Input.Key>? allPressedKeys = null)
    {
        // Stays as the result if conversion or the HotKey constructor throws, so callers get
        // HotKey.None instead of an exception.
        var result = HotKey.None;
        try
        {
            result = new HotKey(e.KeyModifiers.ToModifiers(), ToKey(e.Key), isUp, isRepeat,
                allPressedKeys?.Select(avnKey => ToKey(avnKey)).ToList());
        }
        catch (Exception ex)
        {
            // The failure is only logged as a warning and then swallowed.
            Log.Warning(ex, "ToHotKey failed");
        }

        return result;
    }

    public static Key ToKey(this Avalonia.Input.Key key)
    {
        // Remains Key.None when neither table contains the key.
        var result = Key.None;
        if (keys.TryGetValue(key, out var temp))
        {
            result = temp;
        }
        else if (fKeys.TryGetValue(key, out temp))
        {
            result = temp;
        }

        // Backspace is always replaced by the configured coerced key, so callers never see
        // Key.Backspace from this method unless the configuration maps it back to Backspace.
        if (result == Key.Backspace)
        {
            result = HotKey.Configuration.BackspaceCoercedKey;
        }

        return result;
    }

    public static (bool, KeyGesture?) TryGetAvaloniaKeyGesture(this HotKey hotKey)
    {
        // Modifiers are converted first; they can't fail, so only the key decides success.
        var keyModifiers = hotKey.Modifiers.ToAvaloniaModifiers();
        var avnKeyT = hotKey.Key.TryGetAvaloniaKey();
        // Fails only when the key has no Avalonia counterpart. Key.None still succeeds and yields
        // a gesture on Avalonia Key.None.
        if (avnKeyT is not { Item1: true })
        {
            return (false, null);
        }

        return (true, new KeyGesture(avnKeyT.Item2, keyModifiers));
    }

    public static KeyModifiers ToAvaloniaModifiers(this ModifierKeys keyModifiers)
    {
        // Each flag is tested on its own and ORed in, so combinations carry over; ModifierKeys
        // with no flags set yields KeyModifiers.None.
        var result = KeyModifiers.None;
        if (keyModifiers.HasFlag(ModifierKeys.Ctrl))
        {
            result |= KeyModifiers.Control;
        }

        if (keyModifiers.HasFlag(ModifierKeys.Shift))
        {
            result |= KeyModifiers.Shift;
        }

        if (keyModifiers.HasFlag(ModifierKeys.Alt))
        {
            result |= KeyModifiers.Alt;
        }

        if (keyModifiers.HasFlag(ModifierKeys.Cmd))
        {
            // Cmd becomes Meta on OSX and Control elsewhere. For example, Cmd|Shift on Linux gives
            // Control|Shift, and Ctrl|Cmd on Windows collapses to just Control.
            if (PlatformHelper.IsOsx)
            {
                result |= KeyModifiers.Meta;
            }
            else
            {
                result |= KeyModifiers.Control;
            }
        }

        return result;
    }

    public static (bool, Avalonia.Input.Key) TryGetAvaloniaKey(this Key key)
    {
        // Key.None counts as a successful mapping, unlike every other key that has no table entry.
        if (key == Key.None)
        {
            return (true, Avalonia.Input.Key.None);
        }

        // Checked before the tables. Whatever key is configured as the Backspace substitute maps
        // to Avalonia Back, even if a table pairs that key with a different Avalonia key. This
        // mirrors ToKey, which turns Back into the configured key.
        if (key == HotKey.Configuration.BackspaceCoercedKey)
        {
            return (true, Avalonia.Input.Key.Back);
        }

        // The reverse lookup scans every entry comparing values, and the main table is searched
        // before the function keys.
        var listOfKvp = keys.Where(o => o.Value == key).ToList();
        if (listOfKvp.Any())
        {
            return (true, listOfKvp[0].Key);
        }

        listOfKvp = fKeys.Where(o => o.Value == key).ToList();
        if (listOfKvp.Any())
        {
            return (true, listOfKvp[0].Key);
        }

        // Neither table holds this key. The false flag tells the caller to ignore the accompanying
        // Avalonia Key.None.
        return (false, Avalonia.Input.Key.None);
    }
}
