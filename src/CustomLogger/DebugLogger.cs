/*
 * Writes messages to the Unity console at log, warning or error level, putting the sender in front
 * of the message when one is given.
 */
using UnityEngine;

namespace CustomLogger
{
    public static class DebugLogger
    {
        public static void Log(object sender, object message, LogColor color = LogColor.debug, LogPriority priority = LogPriority.none)
        {
            Debug.Log(Format(sender, message));
        }

        public static void Warning(object sender, object message, LogColor color = LogColor.debug, LogPriority priority = LogPriority.none)
        {
            Debug.LogWarning(Format(sender, message));
        }

        public static void Error(object sender, object message, LogColor color = LogColor.debug, LogPriority priority = LogPriority.none)
        {
            Debug.LogError(Format(sender, message));
        }

        private static string Format(object sender, object message)
        {
            // A null sender gives the message alone; otherwise the text is "sender: message",
            // built from each object's string form.
            return sender == null ? message + "" : sender + ": " + message;
        }
    }
}
