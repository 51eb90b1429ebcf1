// Stand-in for UnityEngine.Time (engine host, not rebuilt): the host gives each frame's delta;
// deltaTime is scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the sum of the host's deltas here, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = 0f;
            time = 0f;
            unscaledDeltaTime = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
