// Stand-in for UnityEngine.Application and Screen: paths from EngineHost, a fixed 1024x768 screen.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static string temporaryCachePath
        {
            get { string p = Path.Combine(EngineHost.PersistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; }
        }
        public static string dataPath { get { return EngineHost.ResourcesRoot; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesRoot, "StreamingAssets"); } }
        /// <summary>
        /// Always reports IPhonePlayer, whatever the host runs on; Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Does nothing here; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { }
        /// <summary>
        /// Does nothing here; in a Unity player this exits the app.
        /// </summary>
        public static void Quit() { }
    }

    public static class Screen
    {
        static int s_Width = 1024, s_Height = 768;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 132f; } }
        public static ScreenOrientation orientation { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static int sleepTimeout { get; set; }

        internal static void Reset() { s_Width = 1024; s_Height = 768; }
    }
}
