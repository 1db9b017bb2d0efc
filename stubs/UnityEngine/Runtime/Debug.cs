// Stand-in for UnityEngine.Debug (Unity 4 API shape), written from its callers: lines go to Engine.LogWriter and Engine.Logged.
using System;

namespace UnityEngine {

    public sealed class Debug {
        public static void Log(object message) { Engine.WriteLog(Text(message)); }
        /// <summary>
        /// Unity keeps the message text as given and records a log type, instead of adding a
        /// prefix.
        /// </summary>
        public static void LogWarning(object message) { Engine.WriteLog("Warning: " + Text(message)); }
        public static void LogError(object message) { Engine.WriteLog("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Engine.WriteLog("Error: " + exception); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
