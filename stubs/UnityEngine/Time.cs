// Plain stand-in for the Unity engine API (UnityEngine.Time), so the game's scripts run without Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameDelta = 1f / 60f;
        internal static double s_Time, s_FixedTime, s_UnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;

        public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
        public static float fixedTime => (float)s_FixedTime;
        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float unscaledTime => (float)s_UnscaledTime;
        /// <summary>
        /// Unity reads a real clock here that keeps running within a frame; this stub returns the
        /// frame's unscaled time instead.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = value; }
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }

        internal static void Reset()
        {
            s_Time = s_FixedTime = s_UnscaledTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
