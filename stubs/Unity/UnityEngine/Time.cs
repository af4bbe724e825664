// Stand-in for UnityEngine.Time: the frame clock PlayerLoop advances (scaled and unscaled), and the real time since start.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Scaled and unscaled totals grow only through Advance.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch s_Startup = Stopwatch.StartNew();
        private static double s_Time, s_UnscaledTime, s_LevelLoad;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static double timeSinceLevelLoadAsDouble => s_Time - s_LevelLoad;
        public static float realtimeSinceStartup => (float)s_Startup.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_Startup.Elapsed.TotalSeconds;

        /// <summary>
        /// Unlike Unity, deltaTime is not capped at maximumDeltaTime.
        /// </summary>
        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            deltaTime = unscaled * timeScale;
            s_UnscaledTime += unscaled;
            s_Time += deltaTime;
        }

        internal static void LevelLoaded() => s_LevelLoad = s_Time;
    }
}
