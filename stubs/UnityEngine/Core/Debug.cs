// Stand-in for UnityEngine.Debug (Unity engine): logging to the console.
using System;

namespace UnityEngine
{
    /// <summary>Logs to the console: messages to standard output, errors to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
