// Stand-in for UnityEngine.Input and Touch: touches injected by EngineHost.Touch, one event per finger per frame
// (a held finger reports Stationary on frames without news); the mouse follows finger 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Queued events, one batch per coming frame (a second event for the same finger goes to a later frame).
        static readonly List<List<Touch>> s_Batches = new List<List<Touch>>();
        static readonly Dictionary<int, Vector2> s_Down = new Dictionary<int, Vector2>();
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;
        internal static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);

        public static Vector3 acceleration { get { return s_Acceleration; } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        /// <summary>
        /// Stored but not read: every queued finger is still reported, while Unity reports a single
        /// touch when this is false.
        /// </summary>
        public static bool multiTouchEnabled { get; set; }
        /// <summary>
        /// Fixed true here; Unity answers whether the device supports touch.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button == 0 && Mouse(TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Mouse(TouchPhase.Began, TouchPhase.Began, TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Mouse(TouchPhase.Ended, TouchPhase.Canceled, TouchPhase.Ended); }

        /// <summary>
        /// All three key queries always return false; Unity reports the real keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }

        static bool Mouse(TouchPhase a, TouchPhase b, TouchPhase c)
        {
            foreach (Touch t in s_Touches)
                if (t.fingerId == 0) return t.phase == a || t.phase == b || t.phase == c;
            return false;
        }

        internal static void Queue(Vector2 position, TouchPhase phase, int fingerId)
        {
            // Every touch gets tapCount 1; Unity counts quick repeated taps.
            Touch touch = new Touch { fingerId = fingerId, position = position, phase = phase, tapCount = 1 };
            foreach (List<Touch> batch in s_Batches)
                if (!batch.Exists(t => t.fingerId == fingerId)) { batch.Add(touch); return; }
            s_Batches.Add(new List<Touch> { touch });
        }

        internal static void BeginFrame()
        {
            List<Touch> now = new List<Touch>();
            if (s_Batches.Count > 0) { now = s_Batches[0]; s_Batches.RemoveAt(0); }
            for (int i = 0; i < now.Count; i++)
            {
                Touch t = now[i];
                Vector2 last;
                t.deltaPosition = t.phase != TouchPhase.Began && s_Down.TryGetValue(t.fingerId, out last) ? t.position - last : Vector2.zero;
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Down.Remove(t.fingerId);
                else s_Down[t.fingerId] = t.position;
                now[i] = t;
            }
            foreach (KeyValuePair<int, Vector2> held in s_Down)
                if (!now.Exists(t => t.fingerId == held.Key))
                    now.Add(new Touch { fingerId = held.Key, position = held.Value, phase = TouchPhase.Stationary, tapCount = 1 });
            now.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
            s_Touches = now.ToArray();
            for (int i = 0; i < s_Touches.Length; i++)
            {
                s_Touches[i].deltaTime = Time.deltaTime;
                if (s_Touches[i].fingerId == 0) s_MousePosition = s_Touches[i].position;
            }
        }

        internal static void EndFrame() { s_Touches = new Touch[0]; }

        internal static void Reset()
        {
            s_Batches.Clear();
            s_Down.Clear();
            s_Touches = new Touch[0];
            s_MousePosition = Vector3.zero;
            s_Acceleration = new Vector3(0f, 0f, -1f);
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get { return position; } set { position = value; } }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
