// Stand-in for UnityEngine.Debug: log lines go to stderr and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool echo = true;

        static void Write(LogType type, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            if (echo) Console.Error.WriteLine("[" + type + "] " + text + (string.IsNullOrEmpty(stack) ? "" : "\n" + stack));
            Application.Log(text, stack, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
