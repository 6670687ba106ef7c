// Stand-in for Unity's Input and Screen: the mouse and its wheel are set by the host (HostInput.cs); no key is
// held and there are no touches. The screen has a fixed size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] _held = new bool[3];
        private static readonly bool[] _down = new bool[3];
        private static readonly bool[] _up = new bool[3];
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => _held[button];

        /// <summary>True only in the frame after the host pressed the button.</summary>
        public static bool GetMouseButtonDown(int button) => _down[button];

        /// <summary>True only in the frame after the host released the button.</summary>
        public static bool GetMouseButtonUp(int button) => _up[button];

        public static bool GetKey(KeyCode key) => _keys.Contains(key);

        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        internal static void SetMouseButton(int button, bool down)
        {
            if (_held[button] == down)
                return;

            _held[button] = down;
            if (down)
                _down[button] = true;
            else
                _up[button] = true;
        }

        /// <summary>Ends the per-frame flags (button down/up, wheel); the loop calls it at the end of each frame.</summary>
        internal static void ResetFrameInput()
        {
            Array.Clear(_down, 0, _down.Length);
            Array.Clear(_up, 0, _up.Length);
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            Array.Clear(_held, 0, _held.Length);
            _keys.Clear();
            ResetFrameInput();
            mousePosition = Vector3.zero;
        }
    }
}
