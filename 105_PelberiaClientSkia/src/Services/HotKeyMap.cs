/*
 * Turns a single key or an array of key-name strings into a HotKey. The array form folds every
 * modifier name into one flag set and keeps only the last non-modifier key. It returns HotKey.None
 * for null or empty input, or when no name is recognized.
 */
using System;

namespace Pelberia.Client.Skia.Services
{
	public static class HotKeyMap
	{
		public static HotKey ToHotKey(this Key key)
		{
			return key == Key.None ? HotKey.None : new HotKey(ModifierKeys.None, key);
		}

		public static HotKey ToHotKey(this string[] keys)
		{
			if (keys == null || keys.Length == 0)
				return HotKey.None;

			ModifierKeys modifiers = ModifierKeys.None;
			Key lastKey = Key.None;

			foreach (string rawKey in keys)
			{
				string? keyString = rawKey.Trim();
				// The names "Control" and "Cmd" are matched exactly, before enum parsing. Any
				// other name goes through a case-sensitive Enum.TryParse, and names it can't parse
				// are skipped.
				switch (keyString)
				{
					case "Control":
						modifiers |= ModifierKeys.Ctrl;
						break;
					case "Cmd":
						modifiers |= ModifierKeys.Cmd;
						break;
					default:
						if (Enum.TryParse(keyString, out Key key))
						{
							switch (key)
							{
								case Key.Shift:
								case Key.LShiftKey:
								case Key.RShiftKey:
								case Key.Shift_Modifier:
									modifiers |= ModifierKeys.Shift;
									break;
								case Key.Control:
								case Key.LControlKey:
								case Key.RControlKey:
								case Key.Control_Modifier:
									modifiers |= ModifierKeys.Ctrl;
									break;
								case Key.Alt:
								case Key.Alt_Modifier:
									modifiers |= ModifierKeys.Alt;
									break;
								case Key.Command:
									modifiers |= ModifierKeys.Cmd;
									break;
								default:
									lastKey = key;
									break;
							}
						}

						break;
				}
			}

			// For example, ["Control", "Shift"] gives Ctrl|Shift with Key.None, a hotkey made only
			// of modifiers.
			if (lastKey != Key.None || modifiers != ModifierKeys.None)
				return new HotKey(modifiers, lastKey);

			return HotKey.None;
		}
	}
}
