// Stand-in for Unity's Application, Debug and Random: quit and URLs go to the player loop, log lines to PlayerLoop.log.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>
        /// Fixed at "1.0" in this stub, while Unity returns the version string set in the project's
        /// Player settings.
        /// </summary>
        public static string version => "1.0";
        public static void Quit() => PlayerLoop.quitRequested = true;
        public static void OpenURL(string url) => PlayerLoop.log?.Invoke("Open URL: " + url);
    }

    public static partial class Debug
    {
        static string Text(object message) => message == null ? "Null" : message is Object o && o == null ? "null" : message.ToString();
        public static void Log(object message) => PlayerLoop.log?.Invoke("Log: " + Text(message));
        public static void LogWarning(object message) => PlayerLoop.log?.Invoke("Warning: " + Text(message));
        public static void LogError(object message) => PlayerLoop.log?.Invoke("Error: " + Text(message));

        public static void LogException(Exception exception)
        {
            string at = exception.TargetSite != null ? " (at " + exception.TargetSite.DeclaringType?.Name + "." + exception.TargetSite.Name + ")" : "";
            PlayerLoop.log?.Invoke("Error: " + exception.GetType().Name + ": " + exception.Message + at);
        }
    }

    public static partial class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }
}
