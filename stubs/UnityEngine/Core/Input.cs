// Stand-in for Unity's Input (keys, mouse, axes, buttons, touches) read from FakeInput, sampled once per frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33,
        DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Alpha0 = 48, Alpha1 = 49, Alpha2 = 50,
        Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57, Colon = 58,
        Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92,
        RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96, A = 97, B = 98, C = 99, D = 100, E = 101,
        F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113,
        R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, LeftCurlyBracket = 123,
        Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258,
        Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278,
        End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288,
        F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296, Numlock = 300, CapsLock = 301,
        ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307,
        LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319, Mouse0 = 323,
        Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329, JoystickButton0 = 330,
        JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340,
        JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345,
        JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Cur = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
        static Dictionary<string, bool> s_BtnCur = new Dictionary<string, bool>(), s_BtnPrev = new Dictionary<string, bool>();
        static Vector3 s_Mouse;
        static Vector2 s_Scroll;
        static Touch[] s_Touches = new Touch[0];

        static readonly Dictionary<string, KeyCode[]> s_DefaultButtons = new Dictionary<string, KeyCode[]>
        {
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
            { "Jump", new[] { KeyCode.Space, KeyCode.JoystickButton3 } },
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 } },
        };
        static readonly string[] s_PadButtons = { "Action1", "Action2", "Action3", "Action4", "LeftBumper", "RightBumper", "Back", "Start", "LeftStickButton", "RightStickButton" };

        internal static void NewFrame()
        {
            s_Prev = s_Cur;
            s_Cur = new HashSet<KeyCode>(FakeInput.s_Keys);
            if (FakeInput.padConnected)
                for (int i = 0; i < s_PadButtons.Length; i++)
                    if (FakeInput.GetPadControl(s_PadButtons[i]) > 0.5f || (i == 6 && FakeInput.GetPadControl("Select") > 0.5f) || (i == 7 && FakeInput.GetPadControl("Menu") > 0.5f))
                        s_Cur.Add(KeyCode.JoystickButton0 + i);
            s_BtnPrev = s_BtnCur;
            s_BtnCur = new Dictionary<string, bool>();
            foreach (var n in FakeInput.s_Buttons.Keys.Concat(s_DefaultButtons.Keys).Concat(s_BtnPrev.Keys).ToArray())
                s_BtnCur[n] = ButtonNow(n);
            s_Mouse = FakeInput.mousePosition;
            s_Scroll = FakeInput.mouseScrollDelta;
            FakeInput.mouseScrollDelta = Vector2.zero;
            s_Touches = FakeInput.TakeTouches();
        }

        internal static void Reset()
        {
            s_Cur = new HashSet<KeyCode>(); s_Prev = new HashSet<KeyCode>();
            s_BtnCur = new Dictionary<string, bool>(); s_BtnPrev = new Dictionary<string, bool>();
            s_Mouse = Vector3.zero; s_Scroll = Vector2.zero; s_Touches = new Touch[0];
        }

        static bool ButtonNow(string name)
        {
            if (FakeInput.s_Buttons.TryGetValue(name, out var b) && b) return true;
            if (s_DefaultButtons.TryGetValue(name, out var keys)) foreach (var k in keys) if (s_Cur.Contains(k)) return true;
            return false;
        }
        static bool Btn(Dictionary<string, bool> d, string name) => d.TryGetValue(name, out var b) && b;

        public static bool GetKey(KeyCode key) => s_Cur.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Cur.Contains(key) && !s_Prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Cur.Contains(key) && s_Prev.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => s_Cur.Any(k => !s_Prev.Contains(k));
        public static Vector3 mousePosition => s_Mouse;
        public static Vector2 mouseScrollDelta => s_Scroll;

        /// <summary>
        /// A name that is neither set through FakeInput nor a default button gives false here.
        /// Unity throws an ArgumentException for a button that is not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName)
        {
            if (!s_BtnCur.ContainsKey(buttonName)) s_BtnCur[buttonName] = ButtonNow(buttonName);
            return s_BtnCur[buttonName];
        }
        public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !Btn(s_BtnPrev, buttonName);

        /// <summary>
        /// Keyboard axes jump straight to -1, 0 or 1 here. Unity's GetAxis smooths keyboard axes
        /// over time using the axis sensitivity and gravity, and only GetAxisRaw skips that
        /// smoothing.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            if (FakeInput.s_Axes.TryGetValue(axisName, out var v)) return v;
            float keys = 0f, pad = 0f;
            switch (axisName)
            {
                case "Horizontal":
                    keys = (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                    if (FakeInput.padConnected) pad = FakeInput.GetPadControl("LeftStickX");
                    break;
                case "Vertical":
                    keys = (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                    if (FakeInput.padConnected) pad = FakeInput.GetPadControl("LeftStickY");
                    break;
                case "Mouse ScrollWheel": return s_Scroll.y;
            }
            // Any other axis name gives 0 here unless it was set through FakeInput, and that
            // includes Mouse X and Mouse Y. Unity returns mouse movement for those two and throws
            // an ArgumentException for a name that is not set up in its Input Manager.
            return System.Math.Abs(pad) > System.Math.Abs(keys) ? pad : keys;
        }

        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
    }

    // Stand-in-only entry (not in Unity): the test's or host's keyboard, mouse, touch screen and game pad.
    public static class FakeInput
    {
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, bool> s_Buttons = new Dictionary<string, bool>();
        static readonly Dictionary<string, float> s_Pad = new Dictionary<string, float>();
        static readonly List<Touch> s_Touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool padConnected { get; private set; }

        public static void PressKey(KeyCode key) => s_Keys.Add(key);
        public static void ReleaseKey(KeyCode key) => s_Keys.Remove(key);
        public static void SetMouseButton(int button, bool down) { if (down) PressKey(KeyCode.Mouse0 + button); else ReleaseKey(KeyCode.Mouse0 + button); }
        public static void SetAxis(string name, float value) => s_Axes[name] = value;
        public static void SetButton(string name, bool down) => s_Buttons[name] = down;
        public static void SetPadConnected(bool connected) => padConnected = connected;
        public static void SetPadControl(string name, float value) => s_Pad[name] = value;
        public static float GetPadControl(string name) => padConnected && s_Pad.TryGetValue(name, out var v) ? v : 0f;

        // A touch shows as given for one frame; then Began/Moved become Stationary and Ended/Canceled go away.
        public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); if (touches != null) s_Touches.AddRange(touches); }

        internal static Touch[] TakeTouches()
        {
            var now = s_Touches.ToArray();
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                var t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
            return now;
        }

        public static void ReleaseAll()
        {
            s_Keys.Clear(); s_Axes.Clear(); s_Buttons.Clear(); s_Pad.Clear(); s_Touches.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            ReleaseAll();
            mousePosition = Vector3.zero;
            padConnected = false;
        }
    }
}
