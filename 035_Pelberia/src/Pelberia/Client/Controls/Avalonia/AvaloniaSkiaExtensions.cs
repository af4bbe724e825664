/*
 * Turns Avalonia keyboard input into the client's modifier type. It maps single keys to modifier
 * flags, converts flag sets through a lookup table, and rebuilds the modifier state as it stood
 * before a key-down or key-up event changed it.
 */
using System.Linq;
using Avalonia.Input;
using Pelberia.Client.Skia.Services;
using Key = Avalonia.Input.Key;

namespace Pelberia.Client.Controls.Avalonia;

public static class AvaloniaSkiaExtensions
{
    /// <summary>
    /// Converts Avalonia KeyModifiers to the client's modifier keys.
    /// </summary>
    /// <param name="avaloniaModifiers">The Avalonia key modifiers.</param>
    /// <returns>The matching modifier keys.</returns>
    public static ModifierKeys ToModifiers(this KeyModifiers avaloniaModifiers)
        => AvaloniaKeyMap.AvnModifiersToModifiersMap
            .Where(item => avaloniaModifiers.HasFlag(item.Key))
            .Aggregate(ModifierKeys.None, (current, item) => current | item.Value);

    /// <summary>
    /// Clears the flag of the event's own key, e.g. LeftCtrl down with Control|Shift gives Shift.
    /// </summary>
    public static KeyModifiers GetModifiersBeforeKeyDown(this KeyEventArgs e)
    {
        return e.KeyModifiers & ~e.Key.GetModifierFromKey();
    }

    /// <summary>
    /// Adds back the flag of the released key, e.g. LeftShift up with None gives Shift.
    /// </summary>
    public static KeyModifiers GetModifiersBeforeKeyUp(this KeyEventArgs e)
    {
        return e.KeyModifiers | e.Key.GetModifierFromKey();
    }

    /// <summary>
    /// Both sides of a modifier map to one flag, and any other key gives None.
    /// </summary>
    internal static KeyModifiers GetModifierFromKey(this Key key) =>
        key switch
        {
            Key.LeftAlt or Key.RightAlt => KeyModifiers.Alt,
            Key.LeftCtrl or Key.RightCtrl => KeyModifiers.Control,
            Key.LeftShift or Key.RightShift => KeyModifiers.Shift,
            Key.LWin or Key.RWin => KeyModifiers.Meta,
            _ => KeyModifiers.None
        };
}
