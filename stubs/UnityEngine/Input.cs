// Stand-in for the Unity engine: Input (fed by the host through the stand-in-only SetMouse, SetTouches and PressKey), Touch,
// KeyCode, Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool held;
        static bool wasHeld;
        static bool down;
        static bool up;
        static HashSet<KeyCode> pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static bool touchSupported => false;
        public static bool mousePresent => true;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touchList.Count;

        public static Touch GetTouch(int index) => touchList[index];

        // Down/up: the held state changed since the previous frame.
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        // Stand-in only: the host's mouse (screen pixels) for the next frames.
        public static void SetMouse(Vector3 position, bool isHeld)
        {
            mouse = position;
            held = isHeld;
        }

        // Stand-in only: the touches seen by the next frame. After each frame Began/Moved touches become Stationary and
        // Ended/Canceled ones are lifted.
        public static void SetTouches(params Touch[] newTouches)
        {
            touchList.Clear();
            touchList.AddRange(newTouches);
        }

        // Stand-in only: GetKeyDown(key) is true during the next Step.
        public static void PressKey(KeyCode key) => pending.Add(key);

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            keys = pending;
            pending = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                touchList[i] = new Touch { fingerId = touchList[i].fingerId, position = touchList[i].position, phase = TouchPhase.Stationary };
            }
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            held = wasHeld = down = up = false;
            pending.Clear();
            keys.Clear();
            touchList.Clear();
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 400f;
    }
}
