/*
 * Reads an NSKeyedArchiver-style code window file, where objects sit in one shared $objects array
 * and refer to each other through UID indexes. ReadOuterInnerPayload parses the outer property
 * list, follows $top.root and returns the first non-empty data blob it finds. LoadInnerDocument
 * then inflates that blob if it is not already a binary plist, and parses it. The remaining
 * helpers resolve UIDs into that same objects array and read frames, colours, strings and numbers,
 * returning defaults or null instead of throwing. ScHotkeyMapper turns stored key text and Cocoa
 * modifier flags into HotKey.V1 values.
 */
using System.IO.Compression;

using Claunia.PropertyList;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Import.TelteVel.CodeWindow;

// plist-cil: https://github.com/claunia/plist-cil

internal static class ScCodeWindowPlistReader
{
	/// <summary>
	/// A UID is replaced by the entry at its index in objects, while any other node, including
	/// null, is returned as it is.
	/// </summary>
	internal static NSObject? Dereference(NSArray objects, NSObject? node)
	{
		if (node is Claunia.PropertyList.UID uidNode)
		{
			return objects[(int)uidNode.ToUInt64()];
		}

		return node;
	}

	/// <summary>
	/// Throws InvalidDataException when the parsed root is not a dictionary, for example when it is
	/// an array.
	/// </summary>
	internal static NSDictionary LoadInnerDocument(byte[] innerPayloadBytes)
	{
		var document = PropertyListParser.Parse(UnwrapInnerPayload(innerPayloadBytes)) as NSDictionary;
		return document ?? throw new InvalidDataException("SC code window inner payload is not a property list.");
	}

	/// <summary>
	/// Each stage (parse, root UID, objects array, root dictionary, payload) fails with its own
	/// InvalidDataException, so the message shows where the file stopped matching.
	/// </summary>
	internal static byte[] ReadOuterInnerPayload(Stream stream)
	{
		var outerPlist = PropertyListParser.Parse(stream) as NSDictionary;
		if (outerPlist is null)
		{
			throw new InvalidDataException("SC code window file is not a property list.");
		}

		var top = outerPlist.ObjectForKey("$top") as NSDictionary;
		if (top?.ObjectForKey("root") is not Claunia.PropertyList.UID rootIndex)
		{
			throw new InvalidDataException("SC code window outer plist is missing root.");
		}

		var objects = outerPlist.ObjectForKey("$objects") as NSArray;
		if (objects is null)
		{
			throw new InvalidDataException("SC code window outer plist is missing objects.");
		}

		var root = Dereference(objects, rootIndex) as NSDictionary;
		if (root is null)
		{
			throw new InvalidDataException("SC code window outer root is invalid.");
		}

		// Every root key except $class is tried in the dictionary's key order, and the first value
		// that dereferences to non-empty NSData wins; empty data blobs are passed over.
		foreach (var key in root.Keys.Where(key => key != "$class"))
		{
			if (Dereference(objects, root.ObjectForKey(key)) is NSData data && data.Bytes.Length > 0)
			{
				return data.Bytes;
			}
		}

		throw new InvalidDataException("SC code window outer root does not contain inner payload.");
	}

	internal static byte[] UnwrapInnerPayload(byte[] payload)
	{
		// The "bp" prefix marks a payload that is already a binary plist, so it is returned
		// unchanged; anything else is treated as zlib data, and decompression fails if it is not.
		if (payload.Length >= 6 && payload[0] == (byte)'b' && payload[1] == (byte)'p')
		{
			return payload;
		}

		using var source = new MemoryStream(payload);
		using var inflate = new ZLibStream(source, CompressionMode.Decompress);
		using var output = new MemoryStream();
		inflate.CopyTo(output);
		return output.ToArray();
	}

	internal static NSDictionary GetFlatTop(NSDictionary document)
	{
		var top = document.ObjectForKey("$top") as NSDictionary;
		return top ?? throw new InvalidDataException("SC code window is missing $top.");
	}

	internal static NSArray GetObjects(NSDictionary document)
	{
		return document.ObjectForKey("$objects") as NSArray
			?? throw new InvalidDataException("SC code window is missing $objects.");
	}

	/// <summary>
	/// Takes either a plain NSArray or an archived array wrapper with an NS.objects list. Elements
	/// that do not resolve to dictionaries are skipped, and nothing is read until the caller
	/// iterates.
	/// </summary>
	internal static IEnumerable<NSDictionary> EnumerateChildObjects(NSArray objects, NSObject? node)
	{
		var deref = Dereference(objects, node);
		if (deref is NSArray arr)
		{
			foreach (var item in arr)
			{
				if (Dereference(objects, item) is NSDictionary childDict)
				{
					yield return childDict;
				}
			}
		}
		else
		{
			foreach (var child in EnumerateArrayObjects(objects, deref))
			{
				yield return child;
			}
		}
	}

	internal static IEnumerable<NSDictionary> EnumerateArrayObjects(NSArray objects, NSObject? arrayNode)
	{
		if (arrayNode is not NSDictionary wrapper)
		{
			yield break;
		}

		var values = wrapper.ObjectForKey("NS.objects") as NSArray;
		if (values is null)
		{
			yield break;
		}

		foreach (var item in values)
		{
			if (Dereference(objects, item) is NSDictionary child)
			{
				yield return child;
			}
		}
	}

	/// <summary>
	/// A missing key, a value that is not a UID, or a target that is not a dictionary each yield a
	/// default ScFrame.
	/// </summary>
	internal static ScFrame ReadFrame(NSArray objects, NSDictionary parent, string key)
	{
		if (parent.ObjectForKey(key) is not Claunia.PropertyList.UID frameIndex)
		{
			return new ScFrame();
		}

		var frameDict = Dereference(objects, frameIndex) as NSDictionary;
		return frameDict is null ? new ScFrame() : ReadFrameDictionary(objects, frameDict);
	}

	/// <summary>
	/// Keys and values sit in the parallel NS.keys and NS.objects arrays and are paired by index.
	/// For example, keys [X, Width] with values [10, 200] set X=10 and Width=200, while Y and
	/// Height keep ScFrame's defaults. Unknown keys and non-numeric values are ignored.
	/// </summary>
	internal static ScFrame ReadFrameDictionary(NSArray objects, NSDictionary frameDict)
	{
		var keyArray = frameDict.ObjectForKey("NS.keys") as NSArray;
		var valueArray = frameDict.ObjectForKey("NS.objects") as NSArray;
		if (keyArray is null || valueArray is null)
		{
			return new ScFrame();
		}

		var frame = new ScFrame();
		for (var i = 0; i < keyArray.Count; i++)
		{
			var keyString = Dereference(objects, keyArray[i]) as NSString;
			var value = Dereference(objects, valueArray[i]);
			if (keyString is null)
			{
				continue;
			}

			if (value is not NSNumber number)
			{
				continue;
			}

			switch (keyString.Content)
			{
				case "X":
					frame.X = number.ToDouble();
					break;
				case "Y":
					frame.Y = number.ToDouble();
					break;
				case "Width":
					frame.Width = number.ToDouble();
					break;
				case "Height":
					frame.Height = number.ToDouble();
					break;
			}
		}

		return frame;
	}

	/// <summary>
	/// Uses the same parallel-array layout as ReadFrameDictionary, but returns null when the colour
	/// entry is absent or malformed. Components that are missing keep ScRgbaColor's defaults.
	/// </summary>
	internal static ScRgbaColor? ReadRgbaDictionary(NSArray objects, NSDictionary parent, string key)
	{
		if (parent.ObjectForKey(key) is not Claunia.PropertyList.UID colorIndex)
		{
			return null;
		}

		if (Dereference(objects, colorIndex) is not NSDictionary colorDict)
		{
			return null;
		}

		var keyArray = colorDict.ObjectForKey("NS.keys") as NSArray;
		var valueArray = colorDict.ObjectForKey("NS.objects") as NSArray;
		if (keyArray is null || valueArray is null)
		{
			return null;
		}

		var color = new ScRgbaColor();
		for (var i = 0; i < keyArray.Count; i++)
		{
			if (Dereference(objects, keyArray[i]) is not NSString keyString)
			{
				continue;
			}

			if (Dereference(objects, valueArray[i]) is not NSNumber number)
			{
				continue;
			}

			switch (keyString.Content)
			{
				case "r":
					color.R = number.ToDouble();
					break;
				case "g":
					color.G = number.ToDouble();
					break;
				case "b":
					color.B = number.ToDouble();
					break;
				case "a":
					color.A = number.ToDouble();
					break;
			}
		}

		return color;
	}

	/// <summary>
	/// The string may be stored inline as an NSString or as a UID pointing into objects.
	/// </summary>
	internal static string? ReadString(NSArray objects, NSDictionary parent, string key)
	{
		var node = parent.ObjectForKey(key);
		if (node is NSString direct)
		{
			return direct.Content;
		}

		if (node is not Claunia.PropertyList.UID index)
		{
			return null;
		}

		return Dereference(objects, index) is NSString nested ? nested.Content : null;
	}

	/// <summary>
	/// Only a true boolean-typed number counts; an integer 1 returns false.
	/// </summary>
	internal static bool ReadBool(NSDictionary parent, string key)
	{
		return parent.ObjectForKey(key) is NSNumber number && number.isBoolean() && number.ToBool();
	}

	/// <summary>
	/// Only real-typed numbers are read, so an integer 5 returns 0.
	/// </summary>
	internal static double ReadDouble(NSDictionary parent, string key)
	{
		return parent.ObjectForKey(key) is NSNumber number && number.isReal()
			? number.ToDouble()
			: 0;
	}

	/// <summary>
	/// Only integer-typed numbers are read, so a real 2.0 returns 0.
	/// </summary>
	internal static int ReadInt(NSDictionary parent, string key)
	{
		return parent.ObjectForKey(key) is NSNumber number && number.isInteger()
			? number.ToInt()
			: 0;
	}

	/// <summary>
	/// Linear scan that compares by reference identity, not equality; returns -1 when the node is
	/// not one of the array's own entries.
	/// </summary>
	internal static int GetObjectIndex(NSArray objects, NSDictionary node)
	{
		for (var i = 0; i < objects.Count; i++)
		{
			if (ReferenceEquals(objects[i], node))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A UID gives its own index, an inline dictionary gives its position found by identity, and
	/// anything else gives -1.
	/// </summary>
	internal static int ResolveObjectIndex(NSArray objects, NSObject? reference)
	{
		if (reference is Claunia.PropertyList.UID uid)
		{
			return (int)uid.ToUInt64();
		}

		if (reference is NSDictionary inlineNode)
		{
			return GetObjectIndex(objects, inlineNode);
		}

		return -1;
	}
}

internal static class ScHotkeyMapper
{
	/// <summary>
	/// These bit positions match AppKit's NSEventModifierFlags for Shift, Control, Option and
	/// Command; all other flag bits are ignored.
	/// </summary>
	private const long CocoaShift = 1L << 17;
	private const long CocoaControl = 1L << 18;
	private const long CocoaOption = 1L << 19;
	private const long CocoaCommand = 1L << 20;
	private static readonly Dictionary<string, Key> TeltevelKeyAliases = BuildTeltevelKeyAliases();
	private static readonly Dictionary<char, Key> PunctuationKeys = new()
	{
		[' '] = Key.Space,
		['='] = Key.Equals,
		['+'] = Key.Plus,
		['-'] = Key.Minus,
		[','] = Key.Comma,
		['.'] = Key.Period,
		[';'] = Key.Semicolon,
		['/'] = Key.ForwardSlash,
		['['] = Key.LeftSquareBracket,
		[']'] = Key.RightSquareBracket,
		['\\'] = Key.Backslash,
		['\''] = Key.Quotes,
		['`'] = Key.Grave,
	};

	/// <summary>
	/// Returns null when the key text cannot be resolved or when HotKeyRestrictions rejects the
	/// combination. Key and modifiers are stored as bytes.
	/// </summary>
	internal static HotKey.V1? Map(string? keyText, long modifierFlags)
	{
		if (!TryResolveKey(keyText, out var key))
		{
			return null;
		}

		var modifiers = MapCocoaModifiers(modifierFlags);
		if (!HotKeyRestrictions.IsAllowedForAssignment(modifiers, key))
		{
			return null;
		}

		return new HotKey.V1
		{
			Keys = (byte)key,
			ModifierKeys = (byte)modifiers,
		};
	}

	private static ModifierKeys MapCocoaModifiers(long modifierFlags)
	{
		var modifiers = ModifierKeys.None;
		if ((modifierFlags & CocoaShift) != 0)
		{
			modifiers |= ModifierKeys.Shift;
		}
		if ((modifierFlags & CocoaControl) != 0)
		{
			modifiers |= ModifierKeys.Ctrl;
		}
		if ((modifierFlags & CocoaOption) != 0)
		{
			modifiers |= ModifierKeys.Alt;
		}
		if ((modifierFlags & CocoaCommand) != 0)
		{
			modifiers |= ModifierKeys.Cmd;
		}

		return modifiers;
	}

	private static bool TryResolveKey(string? keyText, out Key key)
	{
		// An exact alias lookup runs before whitespace checks and trimming, so "\r", which counts
		// as whitespace, still maps to Enter.
		if (keyText is not null && TeltevelKeyAliases.TryGetValue(keyText, out key))
		{
			return true;
		}

		key = Key.None;
		if (string.IsNullOrWhiteSpace(keyText))
		{
			return false;
		}

		var trimmed = keyText.Trim();
		if (TeltevelKeyAliases.TryGetValue(trimmed, out key))
		{
			return true;
		}

		if (trimmed.Length == 1)
		{
			var ch = trimmed[0];
			if (char.IsAsciiLetter(ch))
			{
				var upper = char.ToUpperInvariant(ch);
				// Relies on Key.A through Key.Z being consecutive; for example "c" becomes 'C',
				// and Key.A + 2 gives Key.C.
				key = (Key)((int)Key.A + (upper - 'A'));
				return true;
			}

			if (ch is >= '0' and <= '9')
			{
				// Relies on Key.D0 through Key.D9 being consecutive; for example "7" gives Key.D0
				// + 7.
				key = (Key)((int)Key.D0 + (ch - '0'));
				return true;
			}

			return PunctuationKeys.TryGetValue(ch, out key);
		}

		// Longer text falls back to a case-insensitive enum name parse, which also accepts numeric
		// strings; a result of Key.None is rejected.
		return Enum.TryParse(trimmed, ignoreCase: true, out key) && key != Key.None;
	}

	private static Dictionary<string, Key> BuildTeltevelKeyAliases()
	{
		// The comparer is case-insensitive, so "spacebar" and "SPACEBAR" also resolve to Space.
		var aliases = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase)
		{
			["\r"] = Key.Enter,
			["Spacebar"] = Key.Space,
			["NSDeleteBackwardFunctionKey"] = Key.Backspace,
			["NSDeleteFunctionKey"] = Key.Delete,
			["DeleteForward"] = Key.Delete,
			["ForwardDelete"] = Key.Delete,
			["NSHomeFunctionKey"] = Key.Home,
			["NSEndFunctionKey"] = Key.End,
			["NSPageUpFunctionKey"] = Key.PageUp,
			["NSPageDownFunctionKey"] = Key.PageDown,
		};

		AddArrowAliases(aliases, "Up", Key.UpArrow);
		AddArrowAliases(aliases, "Down", Key.DownArrow);
		AddArrowAliases(aliases, "Left", Key.LeftArrow);
		AddArrowAliases(aliases, "Right", Key.RightArrow);

		// Relies on F1 through F12 being consecutive; for example i = 3 maps "NSF3FunctionKey" to
		// Key.F1 + 2.
		for (var i = 1; i <= 12; i++)
		{
			aliases[$"NSF{i}FunctionKey"] = (Key)((int)Key.F1 + (i - 1));
		}

		return aliases;
	}

	/// <summary>
	/// Adds both the AppKit function-key name and the short form; for example "Up" adds
	/// "NSUpArrowFunctionKey" and "UpArrow".
	/// </summary>
	private static void AddArrowAliases(IDictionary<string, Key> aliases, string direction, Key key)
	{
		aliases[$"NS{direction}ArrowFunctionKey"] = key;
		aliases[$"{direction}Arrow"] = key;
	}
}
