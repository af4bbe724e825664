/*
 * Lets an already-handled key-down through only when its source is a DataGrid and it maps to the
 * up or down arrow hot key.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.View.Behaviors.HotKeyBehaviorUtils;

public class DataGridHandledKeyPermit : HandledKeyDownPermit
{
    private static bool AllowSender(KeyEventArgs e) => e.Source is DataGrid;
    private static bool AllowHotkey(KeyEventArgs e)
    {
        // Only the mapped Key is compared; nothing else on the hot key is checked.
        var hotkey = AvaloniaKeyMap.ToHotKey(e, false);
        return hotkey.Key is Pelberia.Client.Skia.Services.Key.UpArrow or Pelberia.Client.Skia.Services.Key.DownArrow;
    }

    public override bool IsAllowed(KeyEventArgs e)
    {
        return AllowSender(e) && AllowHotkey(e);
    }
}
