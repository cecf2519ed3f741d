// Stand-in for Unity's UnityEngine.Time (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Frame clock, advanced by <see cref="EngineHost.Step"/>.</summary>
    public static class Time
    {
        internal static float m_DeltaTime, m_Time;
        internal static bool m_InFixedStep;

        /// <summary>Scaled frame time (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime => m_InFixedStep ? fixedDeltaTime : m_DeltaTime;
        public static float time => m_Time;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }
}
