/*
 * Translates between Avalonia Key values and macOS keyboard identifiers. Static tables map macOS
 * virtual key codes both to Avalonia keys and to unshifted US-layout character strings. A reverse
 * table is built once when the type initializes, so GetKeyCode can go from a Key to a code and
 * then to a character. GetNSKey uses a separate small table for arrow, function and navigation
 * keys. Every lookup returns null when a step has no entry. After type initialization nothing
 * writes to the tables again.
 */
namespace Pelberia.Editor.Avalonia.Mac
{
    using global::Avalonia.Input;
    using AppKit;
    using System.Collections.Generic;

    /// <summary>
    /// Holds only static tables and static methods, so instances carry no state of their own.
    /// </summary>
    public class KeyTransform
    {
        /// <summary>
        /// Each constant is a macOS virtual key code, which names a physical key position
        /// independent of the active layout. The numbering therefore follows the ANSI keyboard rows
        /// rather than the alphabet: A is 0x0, S is 0x1, D is 0x2. The same constants key both
        /// QwertyKeyMap and KeyMap, and through KeyMap the reverse table. Changing one value
        /// therefore moves that key in all three.
        /// </summary>
        private const int kVK_ANSI_A = 0x0;
        private const int kVK_ANSI_S = 0x1;
        private const int kVK_ANSI_D = 0x2;
        private const int kVK_ANSI_F = 0x3;
        private const int kVK_ANSI_H = 0x4;
        private const int kVK_ANSI_G = 0x5;
        private const int kVK_ANSI_Z = 0x6;
        private const int kVK_ANSI_X = 0x7;
        private const int kVK_ANSI_C = 0x8;
        private const int kVK_ANSI_V = 0x9;
        private const int kVK_ANSI_B = 0xB;
        private const int kVK_ANSI_Q = 0xC;
        private const int kVK_ANSI_W = 0xD;
        private const int kVK_ANSI_E = 0xE;
        private const int kVK_ANSI_R = 0xF;
        private const int kVK_ANSI_Y = 0x10;
        private const int kVK_ANSI_T = 0x11;
        private const int kVK_ANSI_1 = 0x12;
        private const int kVK_ANSI_2 = 0x13;
        private const int kVK_ANSI_3 = 0x14;
        private const int kVK_ANSI_4 = 0x15;
        private const int kVK_ANSI_6 = 0x16;
        private const int kVK_ANSI_5 = 0x17;
        private const int kVK_ANSI_Equal = 0x18;
        private const int kVK_ANSI_9 = 0x19;
        private const int kVK_ANSI_7 = 0x1A;
        private const int kVK_ANSI_Minus = 0x1B;
        private const int kVK_ANSI_8 = 0x1C;
        private const int kVK_ANSI_0 = 0x1D;
        private const int kVK_ANSI_RightBracket = 0x1E;
        private const int kVK_ANSI_O = 0x1F;
        private const int kVK_ANSI_U = 0x20;
        private const int kVK_ANSI_LeftBracket = 0x21;
        private const int kVK_ANSI_I = 0x22;
        private const int kVK_ANSI_P = 0x23;
        private const int kVK_ANSI_L = 0x25;
        private const int kVK_ANSI_J = 0x26;
        private const int kVK_ANSI_Quote = 0x27;
        private const int kVK_ANSI_K = 0x28;
        private const int kVK_ANSI_Semicolon = 0x29;
        private const int kVK_ANSI_Backslash = 0x2A;
        private const int kVK_ANSI_Comma = 0x2B;
        private const int kVK_ANSI_Slash = 0x2C;
        private const int kVK_ANSI_N = 0x2D;
        private const int kVK_ANSI_M = 0x2E;
        private const int kVK_ANSI_Period = 0x2F;
        private const int kVK_ANSI_Grave = 0x32;
        /// <summary>
        /// Keypad keys have codes separate from the main-row keys with the same label, e.g. Keypad1
        /// is 0x53 while ANSI_1 is 0x12. KeyMap gives keypad digits their own NumPad keys.
        /// KeypadPlus, KeypadEquals and KeypadMinus share OemPlus and OemMinus with main-row keys,
        /// and that sharing matters when the reverse table is built.
        /// </summary>
        private const int kVK_ANSI_KeypadDecimal = 0x41;
        private const int kVK_ANSI_KeypadMultiply = 0x43;
        private const int kVK_ANSI_KeypadPlus = 0x45;
        private const int kVK_ANSI_KeypadClear = 0x47;
        private const int kVK_ANSI_KeypadDivide = 0x4B;
        private const int kVK_ANSI_KeypadEnter = 0x4C;
        private const int kVK_ANSI_KeypadMinus = 0x4E;
        private const int kVK_ANSI_KeypadEquals = 0x51;
        private const int kVK_ANSI_Keypad0 = 0x52;
        private const int kVK_ANSI_Keypad1 = 0x53;
        private const int kVK_ANSI_Keypad2 = 0x54;
        private const int kVK_ANSI_Keypad3 = 0x55;
        private const int kVK_ANSI_Keypad4 = 0x56;
        private const int kVK_ANSI_Keypad5 = 0x57;
        private const int kVK_ANSI_Keypad6 = 0x58;
        private const int kVK_ANSI_Keypad7 = 0x59;
        private const int kVK_ANSI_Keypad8 = 0x5B;
        private const int kVK_ANSI_Keypad9 = 0x5C;
        /// <summary>
        /// Codes for keys that produce no layout-dependent character: return, editing, modifier,
        /// function and navigation keys. Left and right modifiers have distinct codes, so KeyMap
        /// can tell LeftShift from RightShift.
        /// </summary>
        private const int kVK_Return = 0x24;
        private const int kVK_Tab = 0x30;
        private const int kVK_Space = 0x31;
        private const int kVK_Delete = 0x33;
        private const int kVK_Escape = 0x35;
        private const int kVK_Command = 0x37;
        private const int kVK_Shift = 0x38;
        private const int kVK_CapsLock = 0x39;
        private const int kVK_Option = 0x3A;
        private const int kVK_Control = 0x3B;
        private const int kVK_RightCommand = 0x36;
        private const int kVK_RightShift = 0x3C;
        private const int kVK_RightOption = 0x3D;
        private const int kVK_RightControl = 0x3E;
        /// <summary>
        /// Function key codes are not in numeric order: F5 is 0x60 while F1 is 0x7A. Entries must
        /// be matched by name, never derived by counting.
        /// </summary>
        private const int kVK_F17 = 0x40;
        private const int kVK_VolumeUp = 0x48;
        private const int kVK_VolumeDown = 0x49;
        private const int kVK_Mute = 0x4A;
        private const int kVK_F18 = 0x4F;
        private const int kVK_F19 = 0x50;
        private const int kVK_F20 = 0x5A;
        private const int kVK_F5 = 0x60;
        private const int kVK_F6 = 0x61;
        private const int kVK_F7 = 0x62;
        private const int kVK_F3 = 0x63;
        private const int kVK_F8 = 0x64;
        private const int kVK_F9 = 0x65;
        private const int kVK_F11 = 0x67;
        private const int kVK_F13 = 0x69;
        private const int kVK_F16 = 0x6A;
        private const int kVK_F14 = 0x6B;
        private const int kVK_F10 = 0x6D;
        private const int kVK_F12 = 0x6F;
        private const int kVK_F15 = 0x71;
        private const int kVK_Help = 0x72;
        private const int kVK_Home = 0x73;
        private const int kVK_PageUp = 0x74;
        private const int kVK_ForwardDelete = 0x75;
        private const int kVK_F4 = 0x76;
        private const int kVK_End = 0x77;
        private const int kVK_F2 = 0x78;
        private const int kVK_PageDown = 0x79;
        private const int kVK_F1 = 0x7A;
        private const int kVK_LeftArrow = 0x7B;
        private const int kVK_RightArrow = 0x7C;
        private const int kVK_DownArrow = 0x7D;
        private const int kVK_UpArrow = 0x7E;
        private const int kVK_JIS_Kana = 0x68;

        // Map of macOS key codes to their standard qwerty counterparts.
        private static readonly IDictionary<int, string> QwertyKeyMap = new Dictionary<int, string>
        {
            { kVK_ANSI_A, "a" },
            { kVK_ANSI_S, "s" },
            { kVK_ANSI_D, "d" },
            { kVK_ANSI_F, "f" },
            { kVK_ANSI_H, "h" },
            { kVK_ANSI_G, "g" },
            { kVK_ANSI_Z, "z" },
            { kVK_ANSI_X, "x" },
            { kVK_ANSI_C, "c" },
            { kVK_ANSI_V, "v" },
            { 0xA, "§" },
            { kVK_ANSI_B, "b" },
            { kVK_ANSI_Q, "q" },
            { kVK_ANSI_W, "w" },
            { kVK_ANSI_E, "e" },
            { kVK_ANSI_R, "r" },
            { kVK_ANSI_Y, "y" },
            { kVK_ANSI_T, "t" },
            { kVK_ANSI_1, "1" },
            { kVK_ANSI_2, "2" },
            { kVK_ANSI_3, "3" },
            { kVK_ANSI_4, "4" },
            { kVK_ANSI_6, "6" },
            { kVK_ANSI_5, "5" },
            { kVK_ANSI_Equal, "=" },
            { kVK_ANSI_9, "9" },
            { kVK_ANSI_7, "7" },
            { kVK_ANSI_Minus, "-" },
            { kVK_ANSI_8, "8" },
            { kVK_ANSI_0, "0" },
            { kVK_ANSI_RightBracket, "]" },
            { kVK_ANSI_O, "o" },
            { kVK_ANSI_U, "u" },
            { kVK_ANSI_LeftBracket, "[" },
            { kVK_ANSI_I, "i" },
            { kVK_ANSI_P, "p" },
            { kVK_ANSI_L, "l" },
            { kVK_ANSI_J, "j" },
            { kVK_ANSI_Quote, "'" },
            { kVK_ANSI_K, "k" },
            { kVK_ANSI_Semicolon, ";" },
            { kVK_ANSI_Backslash, "\\" },
            { kVK_ANSI_Comma, "," },
            { kVK_ANSI_Slash, "/" },
            { kVK_ANSI_N, "n" },
            { kVK_ANSI_M, "m" },
            { kVK_ANSI_Period, "." },
            { kVK_Tab, "\t" },
            { kVK_Space, " " },
            { kVK_ANSI_Grave, "`" },
            { kVK_Delete, "\b" },
            { 0x34, "\x03" },
            { kVK_Escape, "\x1B" },
            { kVK_ANSI_KeypadDecimal, "." },
            { 0x42, "\x1D" },
            { kVK_ANSI_KeypadMultiply, "*" },
            { kVK_ANSI_KeypadPlus, "+" },
            { 0x46, "\x1C" },
            { kVK_ANSI_KeypadClear, "\x1B" },
            { kVK_VolumeUp, "\x1F" },
            { kVK_ANSI_KeypadDivide, "/" },
            { kVK_ANSI_KeypadEnter, "\x03" },
            { 0x4D, "\x1E" },
            { kVK_ANSI_KeypadMinus, "-" },
            { kVK_ANSI_KeypadEquals, "=" },
            { kVK_ANSI_Keypad0, "0" },
            { kVK_ANSI_Keypad1, "1" },
            { kVK_ANSI_Keypad2, "2" },
            { kVK_ANSI_Keypad3, "3" },
            { kVK_ANSI_Keypad4, "4" },
            { kVK_ANSI_Keypad5, "5" },
            { kVK_ANSI_Keypad6, "6" },
            { kVK_ANSI_Keypad7, "7" },
            { kVK_ANSI_Keypad8, "8" },
            { kVK_ANSI_Keypad9, "9" },
        };

        // Map of macOS key codes to Avalonia keys.
        private static readonly IDictionary<int, Key> KeyMap = new Dictionary<int, Key>
        {
            { kVK_ANSI_A, Key.A },
            { kVK_ANSI_S, Key.S },
            { kVK_ANSI_D, Key.D },
            { kVK_ANSI_F, Key.F },
            { kVK_ANSI_H, Key.H },
            { kVK_ANSI_G, Key.G },
            { kVK_ANSI_Z, Key.Z },
            { kVK_ANSI_X, Key.X },
            { kVK_ANSI_C, Key.C },
            { kVK_ANSI_V, Key.V },
            { kVK_ANSI_B, Key.B },
            { kVK_ANSI_Q, Key.Q },
            { kVK_ANSI_W, Key.W },
            { kVK_ANSI_E, Key.E },
            { kVK_ANSI_R, Key.R },
            { kVK_ANSI_Y, Key.Y },
            { kVK_ANSI_T, Key.T },
            { kVK_ANSI_1, Key.D1 },
            { kVK_ANSI_2, Key.D2 },
            { kVK_ANSI_3, Key.D3 },
            { kVK_ANSI_4, Key.D4 },
            { kVK_ANSI_6, Key.D6 },
            { kVK_ANSI_5, Key.D5 },
            { kVK_ANSI_Equal, Key.OemPlus },
            { kVK_ANSI_9, Key.D9 },
            { kVK_ANSI_7, Key.D7 },
            { kVK_ANSI_Minus, Key.OemMinus },
            { kVK_ANSI_8, Key.D8 },
            { kVK_ANSI_0, Key.D0 },
            { kVK_ANSI_RightBracket, Key.OemCloseBrackets },
            { kVK_ANSI_O, Key.O },
            { kVK_ANSI_U, Key.U },
            { kVK_ANSI_LeftBracket, Key.OemOpenBrackets },
            { kVK_ANSI_I, Key.I },
            { kVK_ANSI_P, Key.P },
            { kVK_ANSI_L, Key.L },
            { kVK_ANSI_J, Key.J },
            { kVK_ANSI_Quote, Key.OemQuotes },
            { kVK_ANSI_K, Key.K },
            { kVK_ANSI_Semicolon, Key.OemSemicolon },
            { kVK_ANSI_Backslash, Key.OemBackslash },
            { kVK_ANSI_Comma, Key.OemComma },
            { kVK_ANSI_Slash, Key.Oem2 },
            { kVK_ANSI_N, Key.N },
            { kVK_ANSI_M, Key.M },
            { kVK_ANSI_Period, Key.OemPeriod },
            { kVK_ANSI_Grave, Key.Oem3 },
            { kVK_ANSI_KeypadDecimal, Key.Decimal },
            { kVK_ANSI_KeypadMultiply, Key.Multiply },
            { kVK_ANSI_KeypadPlus, Key.OemPlus },
            { kVK_ANSI_KeypadClear, Key.Clear },
            { kVK_ANSI_KeypadDivide, Key.Divide },
            { kVK_ANSI_KeypadEnter, Key.Enter },
            { kVK_ANSI_KeypadMinus, Key.OemMinus },
            { kVK_ANSI_KeypadEquals, Key.OemPlus },
            { kVK_ANSI_Keypad0, Key.NumPad0 },
            { kVK_ANSI_Keypad1, Key.NumPad1 },
            { kVK_ANSI_Keypad2, Key.NumPad2 },
            { kVK_ANSI_Keypad3, Key.NumPad3 },
            { kVK_ANSI_Keypad4, Key.NumPad4 },
            { kVK_ANSI_Keypad5, Key.NumPad5 },
            { kVK_ANSI_Keypad6, Key.NumPad6 },
            { kVK_ANSI_Keypad7, Key.NumPad7 },
            { kVK_ANSI_Keypad8, Key.NumPad8 },
            { kVK_ANSI_Keypad9, Key.NumPad9 },
            { kVK_Return, Key.Enter },
            { kVK_Tab, Key.Tab },
            { kVK_Space, Key.Space },
            { kVK_Delete, Key.Back },
            { kVK_Escape, Key.Escape },
            { kVK_Command, Key.LWin },
            { kVK_Shift, Key.LeftShift },
            { kVK_CapsLock, Key.CapsLock },
            { kVK_Option, Key.LeftAlt },
            { kVK_Control, Key.LeftCtrl },
            { kVK_RightCommand, Key.RWin },
            { kVK_RightShift, Key.RightShift },
            { kVK_RightOption, Key.RightAlt },
            { kVK_RightControl, Key.RightCtrl },
            { kVK_F17, Key.F17 },
            { kVK_VolumeUp, Key.VolumeUp },
            { kVK_VolumeDown, Key.VolumeDown },
            { kVK_Mute, Key.VolumeMute },
            { kVK_F18, Key.F18 },
            { kVK_F19, Key.F19 },
            { kVK_F20, Key.F20 },
            { kVK_F5, Key.F5 },
            { kVK_F6, Key.F6 },
            { kVK_F7, Key.F7 },
            { kVK_F3, Key.F3 },
            { kVK_F8, Key.F8 },
            { kVK_F9, Key.F9 },
            { kVK_F11, Key.F11 },
            { kVK_F13, Key.F13 },
            { kVK_F16, Key.F16 },
            { kVK_F14, Key.F14 },
            { kVK_F10, Key.F10 },
            { kVK_F12, Key.F12 },
            { kVK_F15, Key.F15 },
            { kVK_Help, Key.Help },
            { kVK_Home, Key.Home },
            { kVK_PageUp, Key.PageUp },
            { kVK_ForwardDelete, Key.Delete },
            { kVK_F4, Key.F4 },
            { kVK_End, Key.End },
            { kVK_F2, Key.F2 },
            { kVK_PageDown, Key.PageDown },
            { kVK_F1, Key.F1 },
            { kVK_LeftArrow, Key.Left },
            { kVK_RightArrow, Key.Right },
            { kVK_DownArrow, Key.Down },
            { kVK_UpArrow, Key.Up },
            { kVK_JIS_Kana, Key.KanaMode },
        };

        // Should have the same values as KeyMap, but with keys and
        // values swapped.
        private static readonly IDictionary<Key, NSKey> UnicodeKeyMap = new Dictionary<Key, NSKey>
        {
            { Key.Up, NSKey.UpArrow },
            { Key.Down, NSKey.DownArrow },
            { Key.Left, NSKey.LeftArrow },
            { Key.Right, NSKey.RightArrow },
            { Key.F1, NSKey.F1 },
            { Key.F2, NSKey.F2 },
            { Key.F3, NSKey.F3 },
            { Key.F4, NSKey.F4 },
            { Key.F5, NSKey.F5 },
            { Key.F6, NSKey.F6 },
            { Key.F7, NSKey.F7 },
            { Key.F8, NSKey.F8 },
            { Key.F9, NSKey.F9 },
            { Key.F10, NSKey.F10 },
            { Key.F11, NSKey.F11 },
            { Key.F12, NSKey.F12 },
            { Key.F13, NSKey.F13 },
            { Key.F14, NSKey.F14 },
            { Key.F15, NSKey.F15 },
            { Key.F16, NSKey.F16 },
            { Key.F17, NSKey.F17 },
            { Key.F18, NSKey.F18 },
            { Key.F19, NSKey.F19 },
            { Key.F20, NSKey.F20 },
            { Key.Delete, NSKey.Delete },
            { Key.Home, NSKey.Home },
            { Key.End, NSKey.End },
            { Key.PageUp, NSKey.PageUp },
            { Key.PageDown, NSKey.PageDown },
        };

        /// <summary>
        /// Reverse of KeyMap, from an Avalonia Key back to a macOS code, filled only by
        /// BuildAvnKeyMap. Several codes share one Key, so this holds a single code per Key and has
        /// fewer entries than KeyMap.
        /// </summary>
        private static readonly IDictionary<Key, int> AvnKeyMap = new Dictionary<Key, int>();

        // Static constructor to initialize the AvnKeyMap.
        static KeyTransform()
        {
            // Static field initializers run in textual order before the static constructor body.
            // KeyMap and AvnKeyMap are therefore already populated or allocated when this call
            // enumerates and fills them.
            BuildAvnKeyMap();
        }

        /// <summary>
        /// Inverts KeyMap. When a Key appears under several codes, each later entry overwrites the
        /// earlier one, so the last one enumerated wins. For example, Key.OemPlus is reached from
        /// kVK_ANSI_Equal (0x18), kVK_ANSI_KeypadPlus (0x45) and kVK_ANSI_KeypadEquals (0x51). With
        /// entries enumerated in insertion order it ends as 0x51, which QwertyKeyMap turns into
        /// "=". Key.OemMinus ends as 0x4E, which gives "-".
        /// </summary>
        private static void BuildAvnKeyMap()
        {
            foreach (var kvp in KeyMap)
            {
                // Overwrites rather than calling Add, because Dictionary.Add throws
                // ArgumentException on a key that is already present, and KeyMap repeats several
                // Key values.
                if (AvnKeyMap.ContainsKey(kvp.Value))
                {
                    AvnKeyMap[kvp.Value] = kvp.Key;
                    continue;
                }
                
                // First code seen for this Key.
                AvnKeyMap.Add(kvp.Value, kvp.Key);
            }
        }

        /// <summary>
        /// Returns an NSKey only for the arrow keys, F1 to F20, Delete, Home, End, PageUp and
        /// PageDown listed in UnicodeKeyMap, e.g. Key.Delete gives NSKey.Delete. Any other Key,
        /// letters and digits included, gives null. This lookup does not touch KeyMap or AvnKeyMap,
        /// so changes there do not affect it.
        /// </summary>
        public static NSKey? GetNSKey(Key key)
        {
            if (UnicodeKeyMap.TryGetValue(key, out NSKey value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Returns a character string, not a number, in two lookups: Key to macOS code through
        /// AvnKeyMap, then code to string through QwertyKeyMap. Key.A gives 0x0 and then "a".
        /// Key.NumPad7 gives 0x59 and then "7", the same as Key.D7. Shift is not considered, so
        /// Key.D1 yields "1". Key.F1 finds 0x7A but QwertyKeyMap has no entry for it, so the result
        /// is null. Key.LeftShift (0x38) is also null.
        /// </summary>
        public static string GetKeyCode(Key key)
        {
            // The && short-circuits, so QwertyKeyMap is consulted only when AvnKeyMap produced a
            // code. That code is whichever one survived the collisions in BuildAvnKeyMap.
            if (AvnKeyMap.TryGetValue(key, out var code) && QwertyKeyMap.TryGetValue(code, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
