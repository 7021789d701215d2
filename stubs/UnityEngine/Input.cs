// Plain stand-in for the Unity engine API (UnityEngine.Input, KeyCode); the host presses keys and buttons.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        // Host side: what the host holds now, and the presses/releases since the last frame.
        internal static readonly HashSet<string> s_Held = new HashSet<string>(), s_Pressed = new HashSet<string>(), s_Released = new HashSet<string>();
        static readonly HashSet<string> s_FrameHeld = new HashSet<string>(), s_FrameDown = new HashSet<string>(), s_FrameUp = new HashSet<string>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        internal static string Key(KeyCode _key) => "key:" + _key;

        internal static void Press(string _id) { if (s_Held.Add(_id)) s_Pressed.Add(_id); }
        internal static void Release(string _id) { if (s_Held.Remove(_id)) s_Released.Add(_id); }

        internal static void BeginFrame()
        {
            s_FrameDown.Clear(); s_FrameDown.UnionWith(s_Pressed);
            s_FrameUp.Clear(); s_FrameUp.UnionWith(s_Released);
            s_FrameHeld.Clear(); s_FrameHeld.UnionWith(s_Held); s_FrameHeld.UnionWith(s_Pressed);
            s_Pressed.Clear(); s_Released.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Pressed.Clear(); s_Released.Clear();
            s_FrameHeld.Clear(); s_FrameDown.Clear(); s_FrameUp.Clear();
            s_Axes.Clear();
        }

        public static bool GetKey(KeyCode _key) => s_FrameHeld.Contains(Key(_key));
        public static bool GetKeyDown(KeyCode _key) => s_FrameDown.Contains(Key(_key));
        public static bool GetKeyUp(KeyCode _key) => s_FrameUp.Contains(Key(_key));
        /// <summary>
        /// An unknown button name gives false here, where Unity throws an ArgumentException for a
        /// button not set up in the Input Manager.
        /// </summary>
        public static bool GetButton(string _name) => s_FrameHeld.Contains(_name);
        public static bool GetButtonDown(string _name) => s_FrameDown.Contains(_name);
        public static bool GetButtonUp(string _name) => s_FrameUp.Contains(_name);
        public static float GetAxis(string _name) => s_Axes.TryGetValue(_name, out float v) ? v : 0f;
        /// <summary>
        /// This returns the same stored value as GetAxis, while Unity's GetAxisRaw skips the
        /// smoothing that its GetAxis applies to keyboard input.
        /// </summary>
        public static float GetAxisRaw(string _name) => GetAxis(_name);
    }
}
