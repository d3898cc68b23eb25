// Stand-in for Unity's Time: a fixed frame step of 1/60 s advanced by EngineLoop, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        internal static double s_Time, s_UnscaledTime, s_FixedTime;
        internal static float s_Delta = FrameStep, s_TimeScale = 1f;
        static int s_FrameCount;

        public static float deltaTime => EngineLoop.inFixedStep ? fixedDeltaTime : s_Delta;
        /// <summary>
        /// Always 1/60 s in this stub, unlike Unity, which reports the measured frame time;
        /// unscaledTime and realtimeSinceStartup likewise only count these fixed steps.
        /// </summary>
        public static float unscaledDeltaTime => FrameStep;
        public static float smoothDeltaTime => s_Delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)(EngineLoop.inFixedStep ? s_FixedTime : s_Time);
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static int frameCount => s_FrameCount;
        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. The value cannot be less than 0."); return; }
                s_TimeScale = value;
            }
        }

        internal static void Advance()
        {
            s_FrameCount++;
            s_Delta = FrameStep * s_TimeScale;
            s_Time += s_TimeScale / 60.0;
            s_UnscaledTime += 1.0 / 60.0;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = 0;
            s_TimeScale = 1f;
            s_Delta = FrameStep;
            s_FrameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
