// Stand-in for Unity's Debug: log lines go to stdout; drawing calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.DebugBuild; } }
        public static void Log(object message, Object context = null) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message, Object context = null) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message, Object context = null) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception, Object context = null) { Console.WriteLine("Exception: " + exception); }
        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
