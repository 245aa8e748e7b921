// Stand-in for UnityEngine.Time (Unity engine): game time advanced a fixed step per frame.
namespace UnityEngine
{
    /// <summary>Game time: each frame lasts EngineLoop.FrameStep * timeScale seconds.</summary>
    public static class Time
    {
        private static double _time;

        /// <summary>Game time at the start of this frame.</summary>
        public static float time => (float)_time;

        public static float deltaTime => EngineLoop.FrameStep * timeScale;

        public static float fixedDeltaTime => EngineLoop.FrameStep;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }

        internal static void Advance() => _time += deltaTime;

        internal static void SetTime(double value) => _time = value;
    }
}
