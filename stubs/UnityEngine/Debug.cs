// Stand-in for the Unity engine (UnityEngine): Debug log to the console.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints to the standard console, not Unity's Editor console or player log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception)
        {
            EngineLoop.LogException(exception);
            Console.WriteLine("[Exception] " + exception);
        }
    }
}
