// Stand-in for UnityEngine.Input (the legacy input manager), KeyCode and Touch: no device is read; the host presses
// and releases keys and mouse buttons, moves the mouse, types text and sets touches (the Press*/Release*/Type*/Set* members), and the
// scripts see them as Unity reports them: held, and down or up on the frame that follows the change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, AltGr = 313,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>(), s_PendingUp = new HashSet<KeyCode>();
        private static Touch[] s_Touches = Array.Empty<Touch>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>The wheel's scroll during the last frame (the host scrolls with ScrollWheel).</summary>
        public static Vector2 mouseScrollDelta { get; private set; }
        private static Vector2 s_PendingScroll;

        public static void ScrollWheel(Vector2 delta) { lock (s_Held) s_PendingScroll += delta; }
        /// <summary>The characters typed during the last frame (the host types with TypeText).</summary>
        public static string inputString { get; private set; } = "";
        private static string s_PendingText = "";

        public static void TypeText(string text) { lock (s_Held) s_PendingText += text; }
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static int touchCount => s_Touches.Length;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // --- for the host ---
        public static void PressKey(KeyCode key) { lock (s_Held) { s_PendingDown.Add(key); s_Held.Add(key); } }
        public static void ReleaseKey(KeyCode key) { lock (s_Held) { s_PendingUp.Add(key); s_Held.Remove(key); } }
        public static void SetTouches(params Touch[] touches) => s_Touches = (Touch[])touches.Clone();

        // Called by the player loop at the start of a frame: what changed since the last frame is down or up now.
        internal static void BeginFrame()
        {
            lock (s_Held)
            {
                s_Down.Clear(); s_Up.Clear();
                s_Down.UnionWith(s_PendingDown); s_Up.UnionWith(s_PendingUp);
                s_PendingDown.Clear(); s_PendingUp.Clear();
                mouseScrollDelta = s_PendingScroll;
                s_PendingScroll = Vector2.zero;
                inputString = s_PendingText;
                s_PendingText = "";
            }
        }
    }
}
