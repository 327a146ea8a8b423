// Stand-in for the Unity engine's Debug (UnityEngine): log lines go to standard output (warnings, errors and
// exceptions with a prefix) and to Application.logMessageReceived; debug lines are printed too.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight an object when the message is
        /// selected in the Console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// Prints a line instead of drawing; Unity draws in the Scene view and writes nothing to
        /// the Console.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
            Console.WriteLine("[DrawLine] " + start + " -> " + end + " " + color + " " + duration + "s");
        }

        public static void DrawRay(Vector3 start, Vector3 dir) { DrawRay(start, dir, Color.white, 0f); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { DrawRay(start, dir, color, 0f); }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
            Console.WriteLine("[DrawRay] " + start + " dir " + dir + " " + color + " " + duration + "s");
        }

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message is Exception e ? e.GetType().Name + ": " + e.Message : message.ToString();
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            Console.WriteLine(prefix + text);
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
