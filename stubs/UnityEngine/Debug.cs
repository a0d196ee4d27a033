// Stand-in for UnityEngine.Debug: log lines go to stderr only when the environment variable UNITY_LOG=1.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly bool s_Enabled = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        static void Write(string level, object message, Object context)
        {
            if (!s_Enabled) return;
            string ctx = ReferenceEquals(context, null) ? "" : " [" + context.name + "]";
            Console.Error.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()) + ctx);
        }

        public static void Log(object message) { Write("Log", message, null); }
        public static void Log(object message, Object context) { Write("Log", message, context); }
        public static void LogWarning(object message) { Write("Warning", message, null); }
        public static void LogWarning(object message, Object context) { Write("Warning", message, context); }
        public static void LogError(object message) { Write("Error", message, null); }
        public static void LogError(object message, Object context) { Write("Error", message, context); }
        public static void LogException(Exception exception) { Write("Exception", exception, null); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception, context); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args), null); }

        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message, null); }

        /// <summary>
        /// These draw overloads are empty in this stub; Unity draws the lines and rays in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor.
        /// </summary>
        public static void Break() { }
        /// <summary>
        /// Always true here; Unity gives false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
    }
}
