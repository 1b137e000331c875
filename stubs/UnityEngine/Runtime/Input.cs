// Stand-in for Unity's Input: mouse and keys as the player sets them, with Down/Up flags for the frame after a change; no touches.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Ended }

    public partial struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    /// <summary>
    /// Only part of Unity's KeyCode is declared here; the declared values match Unity's, which goes
    /// on past Mouse6 with joystick button codes.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static partial class Input
    {
        class Button { public bool set, held, down, up, pendDown, pendUp; }

        static readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
        static Vector3 pendingMouse, mouse;

        public static Vector3 mousePosition => mouse;
        // The player has no scroll wheel and no touch screen.
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        public static bool anyKey { get { lock (buttons) return buttons.Values.Any(b => b.held); } }

        public static bool GetMouseButton(int button) => Peek((int)KeyCode.Mouse0 + button).held;
        public static bool GetMouseButtonDown(int button) => Peek((int)KeyCode.Mouse0 + button).down;
        public static bool GetMouseButtonUp(int button) => Peek((int)KeyCode.Mouse0 + button).up;
        public static bool GetKey(KeyCode key) => Peek((int)key).held;
        public static bool GetKeyDown(KeyCode key) => Peek((int)key).down;

        public static void SetMousePosition(Vector3 position) { lock (buttons) pendingMouse = position; }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        /// <summary>
        /// Unity's Input has no setter; in this stub this call is the only source of key state, and
        /// a change shows in the Get calls only after the next BeginFrame copies it.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            lock (buttons)
            {
                if (!buttons.TryGetValue((int)key, out var b)) buttons[(int)key] = b = new Button();
                if (b.set == down) return;
                b.set = down;
                if (down) b.pendDown = true; else b.pendUp = true;
            }
        }

        static readonly Button none = new Button();
        static Button Peek(int code) { lock (buttons) return buttons.TryGetValue(code, out var b) ? b : none; }

        internal static void BeginFrame()
        {
            lock (buttons)
            {
                mouse = pendingMouse;
                foreach (var b in buttons.Values)
                {
                    b.held = b.set; b.down = b.pendDown; b.up = b.pendUp;
                    b.pendDown = b.pendUp = false;
                }
            }
        }

        internal static void Clear()
        {
            lock (buttons)
            {
                buttons.Clear();
                pendingMouse = mouse = Vector3.zero;
            }
        }
    }
}
