// Stand-in for Unity's Input and Screen: the mouse, wheel and keys are set by the host (HostInput.cs); there are
// no touches. The screen has a fixed size.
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
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] _held = new bool[3];
        private static readonly bool[] _down = new bool[3];
        private static readonly bool[] _up = new bool[3];
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => _held[button];

        /// <summary>True only in the frame after the host pressed the button.</summary>
        public static bool GetMouseButtonDown(int button) => _down[button];

        /// <summary>True only in the frame after the host released the button.</summary>
        public static bool GetMouseButtonUp(int button) => _up[button];

        public static bool GetKey(KeyCode key) => _keys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        public static bool GetKeyUp(KeyCode key) => _keysUp.Contains(key);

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

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down ? _keys.Add(key) : _keys.Remove(key))
                (down ? _keysDown : _keysUp).Add(key);
        }

        /// <summary>Ends the per-frame flags (button and key down/up, wheel); the loop calls it at the end of each frame.</summary>
        internal static void ResetFrameInput()
        {
            Array.Clear(_down, 0, _down.Length);
            Array.Clear(_up, 0, _up.Length);
            _keysDown.Clear();
            _keysUp.Clear();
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
