// Stand-in for UnityEngine.Debug: the log goes to the console (errors to stderr),
// and Application.logMessageReceived hears every line.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message, context); }
        /// <summary>
        /// Both DrawLine overloads do nothing here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }

        internal static void Write(LogType type, object message, Object context)
        {
            var text = message is Exception e ? $"{e.GetType().Name}: {e.Message}" : message?.ToString() ?? "Null";
            var stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            var line = type == LogType.Log ? text : $"[{type}] {text}";
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(line);
            else Console.Error.WriteLine(stack.Length > 0 ? line + Environment.NewLine + stack : line);
            Application.RaiseLog(text, stack, type);
        }
    }
}

namespace UnityEngine.Assertions
{
    // Three scripts import this namespace and call none of it; Unity's assertion failure stands for it.
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage != null ? userMessage + "\n" + message : message) { }
    }
}
