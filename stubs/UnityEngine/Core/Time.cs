// Stand-in for UnityEngine.Time: the player loop's clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += deltaTime;
            // Real time here moves with frame steps, not the wall clock as in Unity.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
        }
    }
}
