// Stand-in for UnityEngine.Input (Unity engine): keyboard, mouse and axis state that the host or a test sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// SetKey/SetMouseButton change what is held at once; GetKeyDown/GetKeyUp (and the mouse
    /// ones) are true only during the next frame run (Time.frameCount + 1), as Unity reads input
    /// at the start of a frame. Mouse buttons are keys Mouse0 + button.
    /// Everything is cleared by EngineLoop.Reset.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> DownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> UpFrame = new Dictionary<KeyCode, int>();

        static Input()
        {
            EngineLoop.Resetting += Clear;
        }

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (Held.Contains(key) == down)
            {
                return;
            }
            if (down)
            {
                Held.Add(key);
                DownFrame[key] = ChangeFrame;
            }
            else
            {
                Held.Remove(key);
                UpFrame[key] = ChangeFrame;
            }
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetKeyUp(KeyCode key) => UpFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Lets go of every key and button and zeroes the axes, mouse position and scroll.</summary>
        public static void Clear()
        {
            Held.Clear();
            DownFrame.Clear();
            UpFrame.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }

        private static int ChangeFrame => Time.frameCount + 1;
    }
}
