// Stand-in for UnityEngine's Time (not Unity): follows the host's fixed 1/30 s frame clock.
namespace UnityEngine
{
    public static class Time
    {
        // kept by StandIn.Host
        internal static double standInTime;          // scaled game time
        internal static double standInUnscaledTime;  // real frame time
        internal static float standInDelta;
        internal static float standInUnscaledDelta;
        internal static int standInFrame;

        public static float time { get { return (float)standInTime; } }

        public static float deltaTime { get { return standInDelta; } }

        public static float unscaledTime { get { return (float)standInUnscaledTime; } }

        public static float unscaledDeltaTime { get { return standInUnscaledDelta; } }

        public static float realtimeSinceStartup { get { return (float)standInUnscaledTime; } }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get { return standInFrame; } }

        public static int renderedFrameCount { get { return standInFrame; } }
    }
}
