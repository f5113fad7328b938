// Stand-in for Unity's Debug class and LogType (Unity's engine is not available here): logs go to the console and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>The kind of a log message, with Unity's values.</summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Unity's logging: each message is written as one line to Console.Out (warnings prefixed "Warning: ",
    /// errors, failed asserts and exceptions "Error: ") and raised through Application.logMessageReceived.</summary>
    public static class Debug
    {
        /// <summary>Always true here, as in the editor and development builds.</summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);

        /// <summary>Logs the exception as Unity does: "TypeName: message", with the exception's own stack trace.</summary>
        public static void LogException(Exception exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);

        /// <summary>Logs "Assertion failed" (or the message) as LogType.Assert when the condition is false.</summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, Object context) => Assert(condition);
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);
        public static void Assert(bool condition, string message, Object context) => Assert(condition, message);

        // Nothing is drawn here.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : "Error: ";
            Console.Out.WriteLine(prefix + text);
            if (Application.HasLogListeners)
                Application.RaiseLogMessage(text, stackTrace ?? new System.Diagnostics.StackTrace(2, true).ToString(), type);
        }
    }
}
