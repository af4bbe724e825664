/*
 * Reports which modifier keys are held right now by reading AppKit's global modifier flags and
 * converting them to the client's ModifierKeys. Flags with no mapping, such as Caps Lock or
 * Function, are dropped.
 */
using Pelberia.Client.Skia.Services;
using AppKit;
using Foundation;

namespace Pelberia.Editor.MacOS
{
    public class KeyboardStateProvider : IKeyboardStateProvider
    {
        public ModifierKeys GetCurrentModifiers()
        {
            // A class-level read, so it works outside any event handler.
            var modifierFlags = NSEvent.CurrentModifierFlags;
            return modifierFlags.ToModifierKeys();
        }
    }

    internal static class MacKeyboardExtensions
    {
        /// <summary>
        /// Each macOS flag maps independently, so chords such as Shift+Command yield combined
        /// values; Command maps to Cmd.
        /// </summary>
        public static ModifierKeys ToModifierKeys(this NSEventModifierMask modifiers)
        {
            // Example: Control+Command gives Ctrl | Cmd, and a mask with none of the four flags
            // stays None.
            var result = ModifierKeys.None;

            // Проверяем каждый модификатор независимо
            if (modifiers.HasFlag(NSEventModifierMask.ControlKeyMask))
                result |= ModifierKeys.Ctrl;

            if (modifiers.HasFlag(NSEventModifierMask.ShiftKeyMask))
                result |= ModifierKeys.Shift;

            if (modifiers.HasFlag(NSEventModifierMask.AlternateKeyMask))
                result |= ModifierKeys.Alt;

            if (modifiers.HasFlag(NSEventModifierMask.CommandKeyMask))
                result |= ModifierKeys.Cmd;

            return result;
        }
    }
}
