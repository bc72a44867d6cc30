// Stand-in for UnityEngine's Debug (not Unity): Log to stdout, warnings and errors to stderr.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum StackTraceLogType
    {
        None = 0,
        ScriptOnly = 1,
        Full = 2
    }

    public static class Debug
    {
        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        internal static void Write(string text, string trace, LogType type)
        {
            if (type == LogType.Log)
                Console.Out.WriteLine(text);
            else
                Console.Error.WriteLine(text);
            Application.RaiseLog(text, trace, type);
        }

        public static void Log(object message) { Write(Text(message), "", LogType.Log); }

        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it to select that object when
        /// the Console message is clicked.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }

        public static void LogWarning(object message) { Write(Text(message), "", LogType.Warning); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message) { Write(Text(message), new System.Diagnostics.StackTrace(1).ToString(), LogType.Error); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.ToString());
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
