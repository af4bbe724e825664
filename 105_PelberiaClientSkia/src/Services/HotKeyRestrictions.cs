/*
 * Holds a fixed list of reserved hotkeys and decides whether a modifier-and-key pair may be
 * offered for binding. IsAllowedForAssignment turns down a bare Ctrl+Shift+Alt chord, then a
 * missing key or one without a display name in HotKeyConfig. Last, it turns down a match in the
 * reserved list.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Services
{
	/// <summary>
	/// Shared restricted registration hotkeys.
	/// </summary>
	public static class HotKeyRestrictions
	{
		public static IReadOnlyList<HotKey> RestrictedHotkeys { get; } =
		[
			new HotKey(ModifierKeys.None, Key.Enter),
			new HotKey(ModifierKeys.None, Key.Esc),
			new HotKey(ModifierKeys.None, Key.Tab),
			new HotKey(ModifierKeys.Alt | ModifierKeys.Ctrl, Key.Delete),
			new HotKey(ModifierKeys.Ctrl, Key.Esc),
			new HotKey(ModifierKeys.Alt, Key.Tab),
			new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.Esc),
			new HotKey(ModifierKeys.Ctrl | ModifierKeys.Shift, Key.Delete),
			new HotKey(ModifierKeys.Alt, Key.PageUp),
			new HotKey(ModifierKeys.Alt, Key.PageDown),
			new HotKey(ModifierKeys.Ctrl, Key.PageUp),
			new HotKey(ModifierKeys.Ctrl, Key.PageDown),
			new HotKey(ModifierKeys.Alt | ModifierKeys.Ctrl, Key.Tab),
			new HotKey(ModifierKeys.Ctrl, Key.Delete),
			new HotKey(ModifierKeys.Shift, Key.Delete),
			new HotKey(ModifierKeys.Alt, Key.Delete),
			new HotKey(ModifierKeys.Ctrl, Key.Space),
			new HotKey(ModifierKeys.Alt, Key.Space),
		];

		/// <summary>
		/// Determines whether a hotkey may be offered as bindable in the assignment UI.
		/// </summary>
		public static bool IsAllowedForAssignment(ModifierKeys modifiers, Key key)
		{
			if (IsIncompleteCtrlShiftAltChord(modifiers, key))
				return false;

			// Key.None means only modifiers are held. A key missing from HotKeyConfig's name table
			// has no display text, so it is refused as well.
			if (key == Key.None || !HotKeyConfig.IsKnownDisplayKey(key))
				return false;

			var candidate = new HotKey(modifiers, key);
			// For example, Alt with Tab is in the list and is refused, while Shift with Tab is not
			// listed and is allowed.
			return RestrictedHotkeys.Contains(candidate) == false;
		}

		/// <summary>
		/// True when Ctrl, Shift and Alt are held without any other key.
		/// </summary>
		public static bool IsIncompleteCtrlShiftAltChord(ModifierKeys modifiers, Key key) =>
			key == Key.None
			&& modifiers.HasFlag(ModifierKeys.Ctrl)
			&& modifiers.HasFlag(ModifierKeys.Shift)
			&& modifiers.HasFlag(ModifierKeys.Alt);
	}
}
