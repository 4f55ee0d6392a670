// Stand-in for Unity's UnityEngine.Input: keys and mouse buttons the host presses and releases between frames.
// A press shows as GetKeyDown (and GetKey) on the next frame, a release as GetKeyUp; mousePosition is in pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> sHeldKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sPressedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sFrameHeldKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sFrameDownKeys = new HashSet<KeyCode>();

        private static readonly HashSet<int> sHeldButtons = new HashSet<int>();
        private static readonly HashSet<int> sPressedButtons = new HashSet<int>();
        private static readonly HashSet<int> sReleasedButtons = new HashSet<int>();
        private static readonly HashSet<int> sFrameHeldButtons = new HashSet<int>();
        private static readonly HashSet<int> sFrameDownButtons = new HashSet<int>();
        private static readonly HashSet<int> sFrameUpButtons = new HashSet<int>();

        /// <summary>
        /// The host sets this here; Unity's Input.mousePosition is read-only and follows the real
        /// pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Host-only entry point with no Unity counterpart; Unity reads the real keyboard instead.
        /// </summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                sHeldKeys.Add(key);
                sPressedKeys.Add(key);
            }
            else
            {
                sHeldKeys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool held)
        {
            if (held)
            {
                sHeldButtons.Add(button);
                sPressedButtons.Add(button);
            }
            else
            {
                sHeldButtons.Remove(button);
                sReleasedButtons.Add(button);
            }
        }

        internal static void BeginFrame()
        {
            sFrameHeldKeys.Clear();
            sFrameHeldKeys.UnionWith(sHeldKeys);
            sFrameHeldKeys.UnionWith(sPressedKeys);
            sFrameDownKeys.Clear();
            sFrameDownKeys.UnionWith(sPressedKeys);
            sPressedKeys.Clear();

            sFrameHeldButtons.Clear();
            sFrameHeldButtons.UnionWith(sHeldButtons);
            sFrameHeldButtons.UnionWith(sPressedButtons);
            sFrameDownButtons.Clear();
            sFrameDownButtons.UnionWith(sPressedButtons);
            sFrameUpButtons.Clear();
            sFrameUpButtons.UnionWith(sReleasedButtons);
            sPressedButtons.Clear();
            sReleasedButtons.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return sFrameHeldKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return sFrameDownKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return sFrameHeldButtons.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return sFrameDownButtons.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return sFrameUpButtons.Contains(button);
        }
    }
}
