/*
 * Tests a modifier set for the platform command key: Cmd when PlatformHelper.IsOsx, else Ctrl.
 */
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Avalonia
{
public static class HotKeyExtensions
{
    /// <summary>
    /// HasFlag ignores extra modifiers, so Ctrl+Shift also returns true off OSX.
    /// </summary>
    public static bool HasPlatformCmd(this ModifierKeys keys) => keys.HasFlag(PlatformHelper.IsOsx ? ModifierKeys.Cmd : ModifierKeys.Ctrl);
}
}
