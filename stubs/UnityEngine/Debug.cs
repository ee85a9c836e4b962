// Plain stand-in for the Unity engine: Debug (log to the console; drawing is a no-op) and Gizmos.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
        // Scene-view drawing: nothing is drawn here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    // Editor-only drawing: nothing is drawn here.
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
