// Stand-in for UnityEngine.Time (Unity's engine is not available here): advanced by the stand-in's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        private static float timeScaleValue = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Unlike Unity, which smooths this over recent frames, the stub returns deltaTime
        /// unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; internal set; }
        /// <summary>While above 0, the frame loop runs frames of 1/captureFramerate seconds.</summary>
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep { get; internal set; }
        public static float timeScale { get { return timeScaleValue; } set { timeScaleValue = Mathf.Max(0f, value); } }

        internal static float LevelLoadTime;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = fixedUnscaledTime = LevelLoadTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            captureFramerate = 0;
        }
    }
}
