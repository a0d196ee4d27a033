// Host hook (not Unity API, never called by the game): runs frames, advances time, injects touches, sets paths.
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        public const float DefaultDeltaTime = 1f / 60f;

        // Input.acceleration as the device would report it (default: lying flat, (0, 0, -1)).
        public static Vector3 Acceleration { get { return Input.s_Acceleration; } set { Input.s_Acceleration = value; } }

        // Destroys every object and resets Time, Input, the screen size and Camera.main.
        public static void Reset()
        {
            Scene.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Camera.ResetAll();
            Random.InitState(0);
            Resources.ClearCache();
        }

        // One frame: Start, Update, Invoke, coroutines, LateUpdate, end of frame, pending Destroy.
        public static void Frame(float dt = DefaultDeltaTime)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            try { Scene.RunFrame(); }
            finally { Input.EndFrame(); }
        }

        public static void RunFrames(int n, float dt = DefaultDeltaTime)
        {
            for (int i = 0; i < n; i++) Frame(dt);
        }

        // Runs frames of DefaultDeltaTime (the last one shorter) until that many unscaled seconds have passed.
        public static void Advance(float seconds)
        {
            while (seconds > 1e-6f)
            {
                float dt = Math.Min(DefaultDeltaTime, seconds);
                Frame(dt);
                seconds -= dt;
            }
        }

        // Makes Resources.Load(path) return this asset (for the prefabs a scene would have). A GameObject becomes a
        // prefab: it leaves the scene (no Update, not found by Find), active as a template, and Instantiate copies it.
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) Scene.MakeAsset(go);
            Resources.Add(path, asset);
        }

        // Queues a touch that Input reports during the next frame; a second touch of the same finger before a
        // frame goes to the frame after. A finger that began and has not ended reports Stationary meanwhile.
        public static void Touch(Vector2 screenPos, TouchPhase phase, int fingerId = 0)
        {
            Input.Queue(screenPos, phase, fingerId);
        }
    }
}
