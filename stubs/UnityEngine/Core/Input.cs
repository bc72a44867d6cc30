// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode (not Unity): one touch and keys set by the host's typed input.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        // this frame's touch (set by StandIn.Host)
        static bool hasTouch;
        static Touch current;
        static Vector3 mouse;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void StandInReset()
        {
            hasTouch = false;
            current = default(Touch);
            mouse = new Vector3(0f, 0f, 0f);
            down.Clear();
            held.Clear();
            up.Clear();
        }

        // The touch for the coming frame; phase null: none.
        internal static void StandInSetTouch(TouchPhase? phase, Vector2 position)
        {
            if (phase == null)
            {
                hasTouch = false;
                return;
            }
            Vector2 last = hasTouch || phase != TouchPhase.Began ? current.position : position;
            Touch t = new Touch();
            t.fingerId = 0;
            t.phase = phase.Value;
            t.position = position;
            t.deltaPosition = phase == TouchPhase.Began ? new Vector2(0f, 0f) : new Vector2(position.x - last.x, position.y - last.y);
            t.deltaTime = phase == TouchPhase.Began ? 0f : StandIn.Host.FrameTime;
            // Always 1 here; Unity counts quick successive taps at the same spot.
            t.tapCount = 1;
            current = t;
            hasTouch = true;
            mouse = new Vector3(position.x, position.y, 0f);
        }

        internal static bool StandInTouching { get { return hasTouch && current.phase != TouchPhase.Ended && current.phase != TouchPhase.Canceled; } }

        // A key pressed for the coming frame.
        internal static void StandInPressKey(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
        }

        // After a frame: a key is down for one frame and goes up on the next.
        internal static void StandInEndFrame()
        {
            up.Clear();
            up.UnionWith(down);
            held.Clear();
            down.Clear();
        }

        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>
        /// At most one touch in this stub; Unity reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { return hasTouch ? 1 : 0; } }

        public static Touch[] touches { get { return hasTouch ? new[] { current } : new Touch[0]; } }

        public static Touch GetTouch(int index)
        {
            if (!hasTouch || index != 0)
                throw new System.ArgumentException("Index out of bounds.");
            return current;
        }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return button == 0 && StandInTouching; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && hasTouch && current.phase == TouchPhase.Began; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && hasTouch && current.phase == TouchPhase.Ended; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonDown(0); }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || key == KeyCode.Mouse0 && GetMouseButton(0); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonUp(0); }

        // The mouse axes: the pointer's movement in the frame (a touch moves the mouse) times the Input Manager's sensitivity, 0.1.
        public static float GetAxis(string axisName)
        {
            if (!hasTouch)
                return 0f;
            if (axisName == "Mouse X")
                return current.deltaPosition.x * 0.1f;
            if (axisName == "Mouse Y")
                return current.deltaPosition.y * 0.1f;
            // Every other axis gives 0 here; Unity reads Horizontal and Vertical from the keys and
            // throws an ArgumentException for an axis not set up in the Input Manager.
            return 0f;
        }

        /// <summary>
        /// Always zero in this stub; Unity returns the device's accelerometer reading.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0f, 0f, 0f); } }
    }
}
