// Stand-in for Unity's Time: simulated frame time advanced by Host.Step (scaled game time, fixed steps, unscaled time).
namespace UnityEngine
{
    /// <summary>
    /// Internal static fields hold the clocks, which Reset zeroes; while inFixed is set, time and
    /// deltaTime read the fixed-step values.
    /// </summary>
    public static class Time
    {
        internal static double now, fixedNow, unscaledNow;
        internal static float frameDelta, unscaledFrameDelta;
        internal static int frames;
        internal static bool inFixed;
        internal static double Now { get { return inFixed ? fixedNow : now; } }

        public static float time { get { return (float)Now; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
        public static float realtimeSinceStartup { get { return (float)unscaledNow; } }
        public static int frameCount { get { return frames; } }

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = 0;
            frameDelta = unscaledFrameDelta = 0f;
            frames = 0;
            inFixed = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
