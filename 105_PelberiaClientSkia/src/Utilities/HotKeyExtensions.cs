/*
 * Hotkey helpers that treat Cmd on macOS and Ctrl elsewhere as the platform command modifier. They
 * also turn one typed character into a hotkey string by mapping it to a Key enum member.
 */
using System;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Skia.Utilities;

public static class HotKeyExtensions
{
    public static bool HasPlatformCmd(this ModifierKeys keys)
    {
        return keys.HasFlag(PlatformHelper.IsOsx
            ? ModifierKeys.Cmd
            : ModifierKeys.Ctrl);
    }

    public static ModifierKeys ReplacePlatformCmdWithCtrl(this ModifierKeys keys)
    {
        // On macOS Cmd stays in place; elsewhere a Cmd flag is swapped for Ctrl and all other
        // modifiers are kept.
        if (PlatformHelper.IsOsx || !keys.HasFlag(ModifierKeys.Cmd))
        {
            return keys;
        }

        return (keys & ~ModifierKeys.Cmd) | ModifierKeys.Ctrl;
    }

    public static bool TryGetSingleKeyHotKeyFromTextInput(this string text, out string hotKeyString)
    {
        var hotKey = new HotKey(GetSingleKey(text));

        // Key.None marks text that maps to no single key; the out string is then null.
        if (hotKey.Key == Key.None)
        {
            hotKeyString = null;

            return false;
        }

        hotKeyString = hotKey.ToString();

        return true;
    }

    private static Key GetSingleKey(string text)
    {
        if (string.IsNullOrEmpty(text) || text.Length != 1)
        {
            return Key.None;
        }

        var character = text[0];
        // Digits map to enum names with a D prefix ("5" becomes "D5"), and letters are upper-cased
        // ("a" becomes "A"). Any character with no matching Key name fails the parse and yields
        // Key.None.
        var keyName = char.IsDigit(character)
            ? $"D{character}"
            : char.ToUpperInvariant(character).ToString();

        if (!Enum.TryParse(keyName, out Key key))
        {
            return Key.None;
        }

        return key;
    }
}
