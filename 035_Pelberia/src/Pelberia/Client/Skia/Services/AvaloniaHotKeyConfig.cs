/*
 * Adjusts the shared hot-key configuration for Avalonia. The constructor merges class-level lists
 * into the base lists. The overrides supply platform-specific modifier names, the Ctrl-or-Cmd
 * modifier and the Backspace key, choosing macOS values when PlatformHelper.IsOsx is true.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Skia.Services;

public class AvaloniaHotKeyConfig : HotKeyConfig
{
    private readonly IEnumerable<Key> _restrictedKeys = new List<Key>();
    private readonly IEnumerable<Key> _bypassedKeys = new List<Key>();
    private readonly IEnumerable<HotKey> _bypassedHotKeys = new List<HotKey>();

    public AvaloniaHotKeyConfig()
    {
        // The base constructor has already run, so the right side holds the base lists. The local
        // lists are empty, so Union adds nothing but drops duplicates while keeping first-seen
        // order.
        RestrictedKeys = _restrictedKeys.Union(RestrictedKeys).ToList();
        RestrictedHotKeys = HotKeyRestrictions.RestrictedHotkeys.Union(RestrictedHotKeys).ToList();
        BypassedKeys = _bypassedKeys.Union(BypassedKeys).ToList();
        BypassedHotKeys = _bypassedHotKeys.Union(BypassedHotKeys).ToList();
    }
    /// <summary>
    /// Expression-bodied, so each read builds a new dictionary. Off macOS, Cmd is shown as Ctrl and
    /// Alt as Alt.
    /// </summary>
    public override Dictionary<ModifierKeys, string> ModifierNames => new()
    {
        [ModifierKeys.Ctrl] = "Ctrl",
        [ModifierKeys.Cmd] = PlatformHelper.IsOsx ? "Cmd" : "Ctrl",
        [ModifierKeys.Alt] = PlatformHelper.IsOsx ? "Opt" : "Alt",
        [ModifierKeys.Shift] = "Shift"
    };

    /// <summary>
    /// Returns HotKey.None for any argument, including null.
    /// </summary>
    public override HotKey EventArgToHotKey(object eventArgs) => HotKey.None;

    public override ModifierKeys CtrlOrCmdPlatformModifier => PlatformHelper.IsOsx ? ModifierKeys.Cmd : ModifierKeys.Ctrl;

    /// <summary>
    /// On macOS the Backspace role is taken by Key.Delete; elsewhere it is Key.Backspace.
    /// </summary>
    public override Key BackspaceCoercedKey => PlatformHelper.IsOsx ? Key.Delete : Key.Backspace;
}
