// Unity engine stand-in: Debug writes to the console's error stream; lines are drawn nowhere.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// When false, Log and LogWarning are not written (errors always are).
        public static bool verbose = true;
        public static bool isDebugBuild = true;

        public static void Log(object message) { Write("Log", message); }

        public static void Log(object message, Object context) { Write("Log", message); }

        public static void LogWarning(object message) { Write("Warning", message); }

        public static void LogError(object message) { Write("Error", message); }

        public static void LogException(Exception e) { Write("Exception", e); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(string kind, object message) {
            if (!verbose && (kind == "Log" || kind == "Warning")) return;
            Console.Error.WriteLine("[{0}] {1}", kind, message);
        }
    }
}
