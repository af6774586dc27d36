// Stand-in for UnityEngine.Debug and Application's log event (Unity cannot be had here): the game's log goes to the
// console and to Application.logMessageReceived, where the host and the tests read it.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // Where the log is written; the host may point it elsewhere (null: nowhere).
        public static System.IO.TextWriter LogWriter = Console.Out;

        internal static void Log(object message, LogType type, string stackTrace = "")
        {
            var text = message == null ? "Null" : message.ToString();
            var writer = LogWriter;
            if (writer != null) writer.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            var handler = logMessageReceived;
            if (handler != null) handler(text, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message, LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Log(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Application.Log(message, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
        }
    }
}
