// Stand-in for Unity's UnityEngine.Debug (engine stand-in; not the real engine), written for this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>Log lines to Console.Out.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + (message?.ToString() ?? "Null"));
    }
}
