// Stand-in for Unity's UnityEngine.Input and KeyCode (plain: keys, mouse buttons, axes and the mouse position are set by the
// host). Host-facing: PressKey/ReleaseKey, PressMouseButton/ReleaseMouseButton, SetAxis, SetMousePosition, mousePresent, and
// EndFrame (called by the frame runner after each frame; it clears the one-frame "down"/"up" flags here and in the Input System).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Key codes with the engine's numbers.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Quote = 39,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Semicolon = 59,
        Equals = 61,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        CapsLock = 301,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        private static Vector3 m_MousePosition;

        /// <summary>Where the mouse is; while the cursor is locked, the centre of the screen (as the engine reports it).</summary>
        public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : m_MousePosition;

        /// <summary>Whether a mouse is attached (host-settable; true by default).</summary>
        public static bool mousePresent { get; set; } = true;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        /// <summary>The same value as GetAxis (there is no smoothing here).</summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        // --- Host-facing ---

        /// <summary>The key goes down: GetKeyDown is true until the end of the next frame, GetKey until ReleaseKey.</summary>
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        /// <summary>The key comes up: GetKeyUp is true until the end of the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        public static void PressMouseButton(int button) => PressKey(MouseKey(button));

        public static void ReleaseMouseButton(int button) => ReleaseKey(MouseKey(button));

        /// <summary>Sets an axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel"...) until it is set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetMousePosition(Vector3 position) => m_MousePosition = position;

        /// <summary>Releases every key and button and zeroes the axes.</summary>
        public static void ResetAll()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
        }

        /// <summary>Called after each frame: clears this frame's down/up flags (also those of the Input System's actions).</summary>
        public static void EndFrame()
        {
            down.Clear();
            up.Clear();
            InputSystem.InputSystem.EndFrame();
        }

        private static KeyCode MouseKey(int button) => KeyCode.Mouse0 + button;
    }
}
