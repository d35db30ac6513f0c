// Stand-in for the Unity engine (UnityEngine.Input): a player with no touches; keys held, keys pressed, mouse buttons
// held and mouse buttons released are those a test puts in KeysHeld, KeysDown, MouseButtonsHeld and MouseButtonsUp
// (none by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtonsHeld = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsUp = new HashSet<int>();
        /// <summary>
        /// Fixed false even when KeysHeld is filled; Unity's anyKey is true while any key or mouse
        /// button is held.
        /// </summary>
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => MouseButtonsHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => MouseButtonsUp.Contains(button);
        /// <summary>
        /// Fixed at 0 here; Unity reads the named Input Manager axis and throws if it is not set
        /// up.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static bool GetButtonDown(string buttonName) => false;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45, Equals = 61,
        Backslash = 92, BackQuote = 96, Delete = 127,
        KeypadMinus = 269, KeypadPlus = 270, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
