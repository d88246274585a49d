// Stand-in for the Unity engine: KeyCode and Input, with hooks for the console host to hold keys, set axes and plug in sticks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
        JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
        Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
        Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
        Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
        Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14,
        Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly List<string> joysticks = new List<string>();

        public static bool anyKey => held.Count > 0;

        public static bool GetKey(KeyCode key) => Any(held, key);
        public static bool GetKeyDown(KeyCode key) => Any(down, key);
        public static bool GetKeyUp(KeyCode key) => Any(up, key);

        /// <summary>
        /// Only joystick button names are understood here, and other names such as "space" or "a"
        /// throw an ArgumentException, while Unity accepts them.
        /// </summary>
        public static bool GetKey(string name)
        {
            KeyCode? key = FromName(name);
            if (key == null)
                return false;   // a stick beyond the ones this stand-in numbers
            return GetKey(key.Value);
        }

        /// <summary>
        /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

        public static string[] GetJoystickNames() => joysticks.ToArray();

        // Host hooks.
        public static void Press(KeyCode key)
        {
            if (held.Add(key))
                down.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key))
                up.Add(key);
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        public static void PlugJoystick(string name) => joysticks.Add(name);

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            axes.Clear();
            joysticks.Clear();
        }

        // JoystickButtonN answers for any stick, as in Unity.
        private static bool Any(HashSet<KeyCode> set, KeyCode key)
        {
            if (set.Contains(key))
                return true;
            int n = key - KeyCode.JoystickButton0;
            return n >= 0 && n < 20
                && (set.Contains(KeyCode.Joystick1Button0 + n) || set.Contains(KeyCode.Joystick2Button0 + n));
        }

        // a joystick button by Unity's name: "joystick button N" or "joystick K button N"
        private static KeyCode? FromName(string name)
        {
            string[] parts = name.Trim().ToLowerInvariant().Split(' ');
            if (parts[0] == "joystick" && parts.Length == 3 && parts[1] == "button" && int.TryParse(parts[2], out int b) && b >= 0 && b < 20)
                return KeyCode.JoystickButton0 + b;
            if (parts[0] == "joystick" && parts.Length == 4 && parts[2] == "button" && int.TryParse(parts[1], out int j) && int.TryParse(parts[3], out b)
                && j >= 1 && b >= 0 && b < 20)
                return j <= 2 ? KeyCode.JoystickButton0 + 20 * j + b : (KeyCode?)null;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
