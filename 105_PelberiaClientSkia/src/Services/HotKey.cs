/*
 * Represents a keyboard shortcut as a modifier set plus one non-modifier key, with key-up, repeat
 * and fake flags, and hands parsing, formatting and policy checks to a shared static HotKeyConfig.
 * Init must run before anything that reads the configuration, because FromString, ToString, the
 * policy properties and the V1 conversion all dereference it. The constructor folds a pressed
 * modifier key into Modifiers. When no other key remains, it recovers the last held non-modifier
 * key from AllPressedKeys. Equality and hashing look only at Modifiers (after
 * ReplacePlatformCmdWithCtrl) and Key, so ==, IsFKey and hash-based collections ignore up/down,
 * repeat and fake state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Skia.Services;

public struct HotKey : IEquatable<HotKey>, IEquatable<Key>
{
    /// <summary>
    /// Keys the constructor treats as modifiers rather than as the hotkey's main key; GetModifier
    /// maps each of them to a flag.
    /// </summary>
    private static readonly List<Key> _keysContainingAModifier = new List<Key>
    {
        Key.LeftAlt,
        Key.RightAlt,
        Key.LeftCtrl,
        Key.RightCtrl,
        Key.LeftShift,
        Key.RightShift,
        Key.LWin,
        Key.RWin
    }.ToList();

    /// <summary>
    /// F1 to F24 converted through HotKeyMap.ToHotKey; IsFKey compares against them with ==, which
    /// ignores up/down and repeat state.
    /// </summary>
    private static readonly List<HotKey> _fKeys = new List<Key>
    {
        Key.F1,
        Key.F2,
        Key.F3,
        Key.F4,
        Key.F5,
        Key.F6,
        Key.F7,
        Key.F8,
        Key.F9,
        Key.F10,
        Key.F11,
        Key.F12,
        Key.F13,
        Key.F14,
        Key.F15,
        Key.F16,
        Key.F17,
        Key.F18,
        Key.F19,
        Key.F20,
        Key.F21,
        Key.F22,
        Key.F23,
        Key.F24
    }.Select(k => HotKeyMap.ToHotKey(k)).ToList();

    private static HotKeyConfig _config;
    public static HotKeyConfig Configuration => _config;
    /// <summary>
    /// Only the first call takes effect; later calls keep the existing configuration even if they
    /// pass a different one.
    /// </summary>
    public static void Init(HotKeyConfig config)
    {
        if (_config == null)
        {
            _config = config;
        }
    }

    public static HotKey None { get; } = new HotKey(ModifierKeys.None, Key.None);
    public static HotKey.Comparer DefaultComparer { get; } = new HotKey.Comparer();

    public HotKey(Key key, bool isKeyUp = false, bool isRepeat = false, IList<Key> allPressedKeys = null)
        : this(ModifierKeys.None, key, isKeyUp, isRepeat, allPressedKeys)
    {
    }

    /// <summary>
    /// If key is one of the modifier keys, it moves into Modifiers and Key becomes None. When Key
    /// is then None, the last non-modifier in allPressedKeys becomes Key and the event is marked as
    /// a fake key-down. Modifiers is then rebuilt from allPressedKeys alone, dropping the modifiers
    /// argument. Example: LeftCtrl released (isKeyUp true) with allPressedKeys [LeftShift, A] gives
    /// Shift+A, IsKeyUp false, IsFake true.
    /// </summary>
    public HotKey(ModifierKeys modifiers, Key key, bool isKeyUp = false, bool isRepeat = false, IList<Key> allPressedKeys = null)
    {
        IsKeyUp = isKeyUp;
        IsRepeat = isRepeat;
        AllPressedKeys = allPressedKeys ?? new List<Key>();
        IsFake = false;

        if (!_keysContainingAModifier.Contains(key))
        {
            Modifiers = modifiers;
            Key = key;
        }
        else
        {
            // The pressed key is itself a modifier key
            Key = Key.None;
            Modifiers = modifiers | key.GetModifier();
        }

        // Special case if a key is being pressed while a modifier is held down
        if (Key == Key.None)
        {
            Key heldKey = AllPressedKeys.LastOrDefault(k => k.GetModifier() == ModifierKeys.None);
            if (heldKey != Key.None)
            {
                Key = heldKey;
                IsKeyUp = false; // FAKE IS KEYDOWN
                IsFake = true;

                Modifiers = AllPressedKeys.Select(k => k.GetModifier()).Where(k => k != ModifierKeys.None).Aggregate(ModifierKeys.None, (current, value) => current | value);
            }
        }
    }

    [JsonProperty]
    public bool IsKeyUp { get; }
    [JsonProperty]
    public bool IsKeyDown => !IsKeyUp;
    [JsonProperty]
    public bool IsRepeat { get; }
    [JsonProperty]
    public bool IsFake { get; }
    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public ModifierKeys Modifiers { get; }
    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public Key Key { get; }
    public IList<Key> AllPressedKeys { get; }
    public static string Separator => HotKeyConfig.DefaultSeparator;

    /// <summary>
    /// Because equality ignores IsKeyUp and IsRepeat, key-up and repeated F-key events also count.
    /// </summary>
    public bool IsFKey => _fKeys.Contains(this);
    public bool IsNone => this == None;

    /// <summary>
    /// These forward to the static configuration and throw if Init has not supplied one.
    /// </summary>
    public bool IsNotSupported => _config.IsNotSupported(Key);
    public bool IsRestricted => _config.IsRestricted(this);
    public bool IsBypassed => _config.IsBypassed(this);
    /// <summary>
    /// True only when Key is None and the configuration reports fewer than three valid modifiers.
    /// </summary>
    public bool HaveNoKeyAndLessThanThreeValidModifiers => Key == Key.None && _config.HaveLessThanThreeValidModifiers(this);
    public bool IsOnlyOneKeyAndNoModifiers => Key != Key.None && Modifiers == ModifierKeys.None;

    public bool CtrlPressed => Modifiers.HasFlag(ModifierKeys.Ctrl);
    public bool IsCmdAvailableOnPlatform => _config.CtrlOrCmdPlatformModifier == ModifierKeys.Cmd;
    public bool CtrlOrCmdPlatformModifierPressed => Modifiers.HasFlag(_config.CtrlOrCmdPlatformModifier);

    /// <summary>
    /// Narrows both enums to one byte each; V1.ToHotKey goes back through the configuration's
    /// FromKeyCodes.
    /// </summary>
    public HotKey.V1 ToV1()
    {
        return new HotKey.V1
        {
            ModifierKeys = (byte)Modifiers,
            Keys = (byte)Key
        };
    }

    public static HotKey FromKeyCodes(byte modifierKeyCode, byte keyCode)
    {
        return _config.FromKeyCodes(modifierKeyCode, keyCode);
    }

    public static HotKey FromKeyEventArgs(object keyEventArg)
    {
        return _config.EventArgToHotKey(keyEventArg);
    }

    public static HotKey FromString(string hotKey)
    {
        return _config.FromString(hotKey);
    }

    public override string ToString()
    {
        return _config.ToString(this);
    }

    public string ToInputGestureString()
    {
        return _config.ToInputGestureString(this);
    }

    public string ToEnumIdListString()
    {
        return _config.ToEnumIdListString(this);
    }

    /// <summary>
    /// Clears Ctrl and always sets Cmd, so Shift+S also becomes Cmd+Shift+S. It goes through the
    /// constructor, so IsFake is recomputed rather than copied.
    /// </summary>
    public HotKey ReplaceCtrlWithCmd()
    {
        return new HotKey(
            (Modifiers & ~ModifierKeys.Ctrl) | ModifierKeys.Cmd,
            Key,
            IsKeyUp,
            IsRepeat,
            AllPressedKeys);
    }

    /// <summary>
    /// Matches a bare key only: Ctrl+A does not equal Key.A.
    /// </summary>
    public bool Equals(Key obj) => Modifiers == ModifierKeys.None && Key == obj;

    /// <summary>
    /// Modifiers on both sides pass through ReplacePlatformCmdWithCtrl before comparing; IsKeyUp,
    /// IsRepeat, IsFake and AllPressedKeys play no part.
    /// </summary>
    public bool Equals(HotKey other) => Modifiers.ReplacePlatformCmdWithCtrl()  == other.Modifiers.ReplacePlatformCmdWithCtrl()
                                                                                && Key == other.Key;

    public override bool Equals(object obj)
    {
        if (!(obj is HotKey hotKey))
            return false;
        return Equals(hotKey);
    }

    public static bool operator ==(HotKey left, HotKey right) => left.Equals(right);
    public static bool operator !=(HotKey left, HotKey right) => !(left == right);
    public static bool operator ==(Key left, HotKey right) => right.Equals(left);
    public static bool operator !=(Key left, HotKey right) => !right.Equals(left);
    public static bool operator ==(HotKey left, Key right) => left.Equals(right);
    public static bool operator !=(HotKey left, Key right) => !left.Equals(right);

    /// <summary>
    /// Uses the same normalized modifiers and key as Equals, so hotkeys equal under == always hash
    /// alike.
    /// </summary>
    public override int GetHashCode() => ((byte)Modifiers.ReplacePlatformCmdWithCtrl() * 397) ^ (byte)Key;

    /// <summary>
    /// Equality comparer for dictionaries and sets that applies the same rules as ==.
    /// </summary>
    public class Comparer : IEqualityComparer<HotKey>
    {
        public bool Equals(HotKey x, HotKey y) => x == y;
        public int GetHashCode(HotKey obj) => obj.GetHashCode();
    }

    /// <summary>
    /// Byte-sized form holding raw key and modifier codes; ToHotKey needs an initialized
    /// configuration.
    /// </summary>
    public class V1
    {
        public byte Keys { get; set; }

        public byte ModifierKeys { get; set; }

        public HotKey ToHotKey() => HotKey.FromKeyCodes(ModifierKeys, Keys);
    }
}

public static class ByteExtensions
{
    /// <summary>
    /// Counts set bits by clearing the lowest set bit each pass: 0b1011 becomes 0b1010, then
    /// 0b1000, then 0, giving 3.
    /// </summary>
    public static int GetSetBitCount(this byte value)
    {
        int count;
        for (count = 0; value != 0; value &= (byte)(value - 1))
            checked { ++count; }
        return count;
    }
}

public static class KeyExtensions
{
    /// <summary>
    /// Maps each left or right modifier key to its flag, with the Windows keys mapping to Cmd;
    /// every other key gives None.
    /// </summary>
    public static ModifierKeys GetModifier(this Key key)
    {
        var modifierKeys = ModifierKeys.None;
        switch (key)
        {
            case Key.LeftCtrl:
            case Key.RightCtrl:
                modifierKeys = ModifierKeys.Ctrl;
                break;
            case Key.LeftShift:
            case Key.RightShift:
                modifierKeys = ModifierKeys.Shift;
                break;
            case Key.LeftAlt:
            case Key.RightAlt:
                modifierKeys = ModifierKeys.Alt;
                break;
            case Key.LWin:
            case Key.RWin:
                modifierKeys = ModifierKeys.Cmd;
                break;
        }

        return modifierKeys;
    }
}

public static class HotKeyExtensions
{
    /// <summary>
    /// Rebuilds through the constructor, so a hotkey whose Key is None can come back as a faked
    /// key-down if AllPressedKeys still holds a non-modifier key.
    /// </summary>
    public static HotKey WithKeyUp(this HotKey hotKey)
    {
        return new HotKey(hotKey.Modifiers, hotKey.Key, true, hotKey.IsRepeat, hotKey.AllPressedKeys);
    }

    public static HotKey WithNonRepeat(this HotKey hotKey)
    {
        return new HotKey(hotKey.Modifiers, hotKey.Key, hotKey.IsKeyUp, false, hotKey.AllPressedKeys);
    }
}

public class HotKeyArgs : EventArgs
{
    public HotKey Hotkey { get; set; }
}

/// <summary>
/// Keeps the platform's native key event and converts it once at construction; the configuration
/// must already be initialized.
/// </summary>
public class HotKeyArgs<T> : HotKeyArgs
{
    public HotKeyArgs(T e)
    {
        NativeEvent = e;
        Hotkey = HotKey.FromKeyEventArgs(e);
    }

    public T NativeEvent { get; }
}
