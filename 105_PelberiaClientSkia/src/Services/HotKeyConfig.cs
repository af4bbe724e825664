using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Skia.Services
{
	public abstract class HotKeyConfig
	{
		/// <summary>
		/// Declared before the const it reads, which is fine because a const is a compile-time
		/// value, not a static field initialized in order.
		/// </summary>
		public static readonly string DefaultSeparator = _defaultSeparatorChar.ToString();
		private const char _defaultSeparatorChar = '+';

		/// <summary>
		/// Any key in this list is restricted whatever modifiers accompany it.
		/// </summary>
		protected List<Key> RestrictedKeys { get; set; } = new();

		protected List<HotKey> RestrictedHotKeys { get; set; } = new();

		protected List<Key> BypassedKeys { get; set; } = new();

		protected List<HotKey> BypassedHotKeys { get; set; } = new();
		
		/// <summary>
		/// This set of modifiers must be in the HotKey's Modifiers for a HotKey to be considered restricted.
		/// Any HotKey with these modifiers AND something else is considered.
		/// </summary>
		protected ModifierKeys? RestrictedModifiers { get; set; }
		
		protected ModifierKeys? BypassedModifiers { get; set; }
		/// <summary>
		/// Display names used both to render hotkeys and to parse them back in FromString, so each
		/// value must stay unique or parsing returns the first match.
		/// </summary>
		private static Dictionary<Key, string> KeyNames { get; } = new()
		{
			[Key.None] = nameof(Key.None),
			[Key.A] = "A",
			[Key.B] = "B",
			[Key.C] = "C",
			[Key.D] = "D",
			[Key.E] = "E",
			[Key.F] = "F",
			[Key.G] = "G",
			[Key.H] = "H",
			[Key.I] = "I",
			[Key.J] = "J",
			[Key.K] = "K",
			[Key.L] = "L",
			[Key.M] = "M",
			[Key.N] = "N",
			[Key.O] = "O",
			[Key.P] = "P",
			[Key.Q] = "Q",
			[Key.R] = "R",
			[Key.S] = "S",
			[Key.T] = "T",
			[Key.U] = "U",
			[Key.V] = "V",
			[Key.Y] = "Y",
			[Key.W] = "W",
			[Key.X] = "X",
			[Key.Z] = "Z",
			[Key.D1] = "1",
			[Key.D2] = "2",
			[Key.D3] = "3",
			[Key.D4] = "4",
			[Key.D5] = "5",
			[Key.D6] = "6",
			[Key.D7] = "7",
			[Key.D8] = "8",
			[Key.D9] = "9",
			[Key.D0] = "0",
			[Key.LeftSquareBracket] = "[",
			[Key.RightSquareBracket] = "]",
			[Key.ForwardSlash] = "/",
			[Key.Period] = ".",
			[Key.Comma] = ",",
			[Key.Semicolon] = ";",
			[Key.Space] = nameof(Key.Space),
			[Key.UpArrow] = "Up Arrow",
			[Key.DownArrow] = "Down Arrow",
			[Key.LeftArrow] = "Left Arrow",
			[Key.RightArrow] = "Right Arrow",
			[Key.LWin] = nameof(Key.LWin),
			[Key.RWin] = nameof(Key.RWin),
			[Key.Home] = nameof(Key.Home),
			[Key.End] = nameof(Key.End),
			[Key.PageDown] = "Page Down",
			[Key.PageUp] = "Page Up",
			[Key.Delete] = nameof(Key.Delete),
			[Key.Enter] = PlatformHelper.IsOsx ? "Return" : nameof(Key.Enter),
			[Key.Insert] = nameof(Key.Insert),
			[Key.NumPadPlus] = "NumPad +",
			[Key.NumPadMinus] = "NumPad -",
			[Key.NumPadStar] = "NumPad *",
			[Key.NumPadSlash] = "NumPad /",
			[Key.NumPadPeriod] = "NumPad .",
			[Key.Backspace] = "Back",
			[Key.Tab] = nameof(Key.Tab),
			[Key.Esc] = nameof(Key.Esc),
			[Key.Plus] = "Equals",
			[Key.Equals] = "=",
			[Key.Minus] = nameof(Key.Minus),
			[Key.Grave] = "`",
			[Key.Backslash] = nameof(Key.Backslash),
			[Key.Quotes] = nameof(Key.Quotes),
			[Key.F1] = nameof(Key.F1),
			[Key.F2] = nameof(Key.F2),
			[Key.F3] = nameof(Key.F3),
			[Key.F4] = nameof(Key.F4),
			[Key.F5] = nameof(Key.F5),
			[Key.F6] = nameof(Key.F6),
			[Key.F7] = nameof(Key.F7),
			[Key.F8] = nameof(Key.F8),
			[Key.F9] = nameof(Key.F9),
			[Key.F10] = nameof(Key.F10),
			[Key.F11] = nameof(Key.F11),
			[Key.F12] = nameof(Key.F12),
			[Key.F13] = nameof(Key.F13),
			[Key.F14] = nameof(Key.F14),
			[Key.F15] = nameof(Key.F15),
			[Key.F16] = nameof(Key.F16),
			[Key.F17] = nameof(Key.F17),
			[Key.F18] = nameof(Key.F18),
			[Key.F19] = nameof(Key.F19),
			[Key.F20] = nameof(Key.F20),
			[Key.F21] = nameof(Key.F21),
			[Key.F22] = nameof(Key.F22),
			[Key.F23] = nameof(Key.F23),
			[Key.F24] = nameof(Key.F24),
			[Key.NumPad0] = "NumPad 0",
			[Key.NumPad1] = "NumPad 1",
			[Key.NumPad2] = "NumPad 2",
			[Key.NumPad3] = "NumPad 3",
			[Key.NumPad4] = "NumPad 4",
			[Key.NumPad5] = "NumPad 5",
			[Key.NumPad6] = "NumPad 6",
			[Key.NumPad7] = "NumPad 7",
			[Key.NumPad8] = "NumPad 8",
			[Key.NumPad9] = "NumPad 9",
			[Key.MediaPlayPause] = "Play/Pause",
			[Key.MediaPreviousTrack] = "Previous Track",
			[Key.MediaNextTrack] = "Next Track",
		};

		/// <summary>
		/// Longest tokens come first so a caller matching badge text finds "NumPad +" before "+".
		/// Duplicates that differ only in case collapse to one entry.
		/// </summary>
		public virtual IReadOnlyCollection<string> GetKeyBadgeTokens()
		{
			return KeyNames.Values
			              .Concat(ModifierNames.Values)
			              .Where(value => !string.IsNullOrWhiteSpace(value))
			              .Select(value => value.Trim())
			              .Distinct(StringComparer.OrdinalIgnoreCase)
			              .OrderByDescending(value => value.Length)
			              .ThenBy(value => value, StringComparer.OrdinalIgnoreCase)
			              .ToArray();
		}

		/// <summary>
		/// Hot keys bound to actions. These hot keys are unbindable and unusable by actions.
		/// Defines the ModifierKeys as NONE.
		/// </summary>
		public bool IsRestricted(HotKey hotKey) =>
			HaveRestrictedModifiers(hotKey)
			|| RestrictedKeys.Contains(hotKey.Key)
			|| RestrictedHotKeys.Contains(hotKey);

		/// <summary>
		/// Checks if the hot key contains restrictedmodifiers. Returns false if no restricted modifiers were found.
		/// </summary>
		public bool HaveRestrictedModifiers(HotKey hotKey) => RestrictedModifiers.HasValue
		                                      && hotKey.Modifiers.HasFlag(RestrictedModifiers);

		/// <summary>
		/// Hot keys not captured by the OS. These hot keys are unbindable and usable by actions.
		/// This method checks to see if the key or hotkey is bound.
		/// The modifiers of the passed hotkey must be EXACTLY what is defined.
		/// Defines the ModifierKeys as NONE.
		/// </summary>
		public bool IsBypassed(HotKey hotKey) =>
			HaveBypassedModifiers(hotKey)
			|| BypassedKeys.Contains(hotKey.Key)
			|| BypassedHotKeys.Contains(hotKey);

		/// <summary>
		/// Checks if the hot key contains bypassed modifiers. Returns false if no bypassed modifiers were found.
		/// </summary>
		public bool HaveBypassedModifiers(HotKey hotKey) => BypassedModifiers.HasValue
		                                      && hotKey.Modifiers.HasFlag(BypassedModifiers);

		/// <summary>
		/// The inverse of <see cref="IsKnownDisplayKey"/>.
		/// </summary>
		public bool IsNotSupported(Key key) => !IsKnownDisplayKey(key);

		/// <summary>
		/// True if this build may render <paramref name="key"/> as in-app chrome text.
		/// </summary>
		public static bool IsKnownDisplayKey(Key key) => KeyNames.ContainsKey(key);
		
		/// <summary>
		/// Override this in platform-specific configs to provide an appropriate complete dictionary.
		/// Defines mappings for ModifierKeys enum to friendly names.
		/// </summary>
		public virtual Dictionary<ModifierKeys, string> ModifierNames { get; } = new();

		/// <summary>
		/// Override this in platform-specific configs to provide an appropriate hotkey.
		/// </summary>
		public abstract HotKey EventArgToHotKey(object eventArgs);

		/// <summary>
		/// The CtrlOrCmdPlatformModifier of the specific platform implementation.
		/// </summary>
		public abstract ModifierKeys CtrlOrCmdPlatformModifier { get; }

		/// <summary>
		/// The coerced key value to produce a desired result
		/// </summary>
		public abstract Key BackspaceCoercedKey { get; }

		/// <summary>
		/// Determine if the current set of ModifierKeys contains two or fewer valid modifiers
		/// (not including ModifierKeys that are bound to restricted usage)
		/// </summary>
		public bool HaveLessThanThreeValidModifiers(HotKey hotKey)
		{
			// Restricted and bypassed modifier bits are added to the allowance, so holding them
			// does not count against the limit of two.
			int numberOfUnusableModifiers =
				((byte)(RestrictedModifiers ?? 0)).GetSetBitCount()
				+ ((byte)(BypassedModifiers ?? 0)).GetSetBitCount();

			// With Shift restricted and nothing bypassed, a hotkey may carry up to three modifier
			// bits.
			return ((byte)hotKey.Modifiers).GetSetBitCount() <= 2 + numberOfUnusableModifiers;
		}

		/// <summary>
		/// Based on given Key and ModifierKeys enum values converts them to HotKey,
		/// but not the keyboard shortcut to invoke
		/// </summary>
		public HotKey FromKeyCodes(byte modifierKeyCode, byte keyCode) =>
			new
			(
				Enum.IsDefined(typeof(ModifierKeys), modifierKeyCode)
					? (ModifierKeys) modifierKeyCode
					: ModifierKeys.None,
				Enum.IsDefined(typeof(Key), keyCode)
					? (Key) keyCode
					: Key.None
			);

		/// <summary>
		/// Based on given Key and ModifierKeys enum values converts them to HotKey.
		/// Expects increasing order in the array. (e.g. 3,49 or 0,12)
		/// </summary>
		public HotKey FromEnumIdList(List<byte> enumIds)
		{
			Key key = Key.None;
			ModifierKeys modifierKeys = ModifierKeys.None;

			// Every id except the last is a modifier and the last is the key. Any undefined id
			// makes the whole result HotKey.None. An empty list gives a hotkey with no modifiers
			// and Key.None.
			for (var i = 0; i <= enumIds.Count - 1; i++)
			{
				if (i != (enumIds.Count - 1))
				{
					if (Enum.IsDefined(typeof(ModifierKeys), enumIds[i]))
						modifierKeys |= (ModifierKeys) enumIds[i];
					else
						return HotKey.None;
				}
				else
				{
					if (Enum.IsDefined(typeof(Key), enumIds[i]))
						key = (Key) enumIds[i];
					else
						return HotKey.None;
				}
			}

			return new HotKey(modifierKeys, key);
		}

		/// <summary>
		/// Converts a string representation, in the form of a hotkey, to a HotKey.
		/// </summary>
		public HotKey FromString(string hotKey)
		{
			// The text of HotKey.None parses back to HotKey.None, so round-tripping an unset
			// hotkey keeps it unset.
			if (string.IsNullOrEmpty(hotKey) || hotKey == HotKey.None.ToString())
				return HotKey.None;

			var keyNames = hotKey.Split(_defaultSeparatorChar).ToList();
			// A key name that ends with the separator (e.g. "NumPad +") leaves an empty last token.
			if (keyNames.Count > 1 && string.IsNullOrWhiteSpace(keyNames[keyNames.Count - 1]))
			{
				keyNames.RemoveAt(keyNames.Count - 1);
				keyNames[keyNames.Count - 1] += DefaultSeparator;
			}
			keyNames = keyNames.Select(s => s.Trim()).ToList();
			if (keyNames.Any() == false)
				return HotKey.None;

			Key key = Key.None;
			ModifierKeys modifierKeys = ModifierKeys.None;

			//likely enum values, specifically from recordhotkey macro action.
			if (keyNames.Count > 1 && int.TryParse(keyNames[0], out _))
			{
				var enumIds = new List<byte>();
				foreach (string s in keyNames)
					if (byte.TryParse(s, out byte newByte))
						enumIds.Add(newByte);
					else
						return HotKey.None;

				return FromEnumIdList(enumIds);
			}

			//parse the keycode
			for (var keyIndex = 0; keyIndex <= keyNames.Count - 1; keyIndex++)
			{
				// Every token but the last is a modifier. An unknown modifier name ORs in None and
				// is silently dropped.
				if (keyIndex != (keyNames.Count - 1))
				{
					modifierKeys |= GetModifier(keyNames[keyIndex]);
				}
				else
				{
					var pressedKey = KeyNames
					                 .FirstOrDefault(n => string.Equals(n.Value, keyNames[keyIndex],
					                                                    StringComparison.OrdinalIgnoreCase));

					// FirstOrDefault returns a default pair when nothing matches, so comparing
					// with default detects a miss. The enum-name parse is then the fallback, and
					// on failure it leaves key as None.
					if (pressedKey.Equals(default(KeyValuePair<Key, string>)) == false)
						key = pressedKey.Key;
					else
						Enum.TryParse(keyNames[keyIndex], true, out key);
				}
			}

			return new HotKey(modifierKeys, key);
		}

		/// <summary>
		/// Gets the corresponding ModifierKeys enum for a ModifierKey name.
		/// </summary>
		private ModifierKeys GetModifier(string modKeyName)
		{
			ModifierKeys mkey = ModifierKeys.None;

			var pressedModKey = ModifierNames
			                    .FirstOrDefault(n => string.Equals(n.Value, modKeyName,
			                                                       StringComparison.OrdinalIgnoreCase));

			// Same miss test as for keys. Friendly names from ModifierNames win over enum names.
			if (pressedModKey.Equals(default(KeyValuePair<ModifierKeys, string>)) == false)
				mkey = pressedModKey.Key;
			else
				Enum.TryParse(modKeyName, true, out mkey);

			return mkey;
		}

		/// <summary>
		/// Based on the Enum id of modifier and key, it creates a number type string.
		/// This can later be used to with the FromString method to turn it back into a HotKey.
		/// </summary>
		public string? ToEnumIdListString(HotKey hotKey)
		{
			// Emits numeric ids, for example "3+49", which FromString parses back through
			// FromEnumIdList.
			return hotKey == HotKey.None
				? null
				: $"{(byte) hotKey.Modifiers}{DefaultSeparator}{(byte) hotKey.Key}";
		}

		/// <summary>
		/// Returns string version of HotKey object
		/// </summary>
		public string ToString(HotKey hotKey)
		{
			// An unset hotkey renders as the None name, not as an empty string.
			if (hotKey == HotKey.None)
				return KeyNames[Key.None];

			var items = new List<string>(GetTranslatedModifierKeyNames(hotKey.Modifiers));

			if (hotKey.Key != Key.None)
				items.Add(KeyNames.ContainsKey(hotKey.Key) ? KeyNames[hotKey.Key] : hotKey.Key.ToString()); //Key names, else just string value of the enum.

			return string.Join(DefaultSeparator, items);
		}

		/// <summary>
		/// Uses fixed enum modifier names rather than platform-friendly ones, and returns null for
		/// None despite the non-nullable return type.
		/// </summary>
		public string ToInputGestureString(HotKey hotKey)
		{
			if (hotKey == HotKey.None)
				return null;

			var items = new List<string>(GetRealModifierKeyNames(hotKey.Modifiers));

			if (hotKey.Key != Key.None)
				items.Add(KeyNames.ContainsKey(hotKey.Key) ? KeyNames[hotKey.Key] : hotKey.Key.ToString()); //Key names, else just string value of the enum.

			return string.Join(DefaultSeparator, items);
		}

		/// <summary>
		/// Based on what was pressed will return a collection of pretty modifier key names.
		/// </summary>
		private List<string> GetTranslatedModifierKeyNames(ModifierKeys modifiers)
		{
			// The order Ctrl, Cmd, Alt, Shift fixes the displayed order. A modifier with no entry
			// in ModifierNames is left out of the text.
			var mods = new List<string>();

			if (modifiers.HasFlag(ModifierKeys.Ctrl) && ModifierNames.ContainsKey(ModifierKeys.Ctrl))
				mods.Add(ModifierNames[ModifierKeys.Ctrl]);

			if (modifiers.HasFlag(ModifierKeys.Cmd) && ModifierNames.ContainsKey(ModifierKeys.Cmd))
				mods.Add(ModifierNames[ModifierKeys.Cmd]);

			if (modifiers.HasFlag(ModifierKeys.Alt) && ModifierNames.ContainsKey(ModifierKeys.Alt))
				mods.Add(ModifierNames[ModifierKeys.Alt]);

			if (modifiers.HasFlag(ModifierKeys.Shift) && ModifierNames.ContainsKey(ModifierKeys.Shift))
				mods.Add(ModifierNames[ModifierKeys.Shift]);

			return mods;
		}

		private List<string> GetRealModifierKeyNames(ModifierKeys modifiers)
		{
			var mods = new List<string>();

			if (modifiers.HasFlag(ModifierKeys.Ctrl))
				mods.Add(nameof(ModifierKeys.Ctrl));

			if (modifiers.HasFlag(ModifierKeys.Cmd))
			{
				// Outside macOS, Cmd is written as Ctrl, so Ctrl and Cmd together produce Ctrl
				// twice.
				if (PlatformHelper.IsOsx)
					mods.Add(nameof(ModifierKeys.Cmd));
				else
					mods.Add(nameof(ModifierKeys.Ctrl));
			}

			if (modifiers.HasFlag(ModifierKeys.Alt))
				mods.Add(nameof(ModifierKeys.Alt));

			if (modifiers.HasFlag(ModifierKeys.Shift))
				mods.Add(nameof(ModifierKeys.Shift));

			return mods;
		}

		/// <summary>
		/// Static helper method to get the keyName values
		/// </summary>
		public static IReadOnlyCollection<string> GetKeyNames() => KeyNames.Values;
	}
}
