// Unity engine stand-in: Time on a fixed simulated step (0.02 s a frame, scaled by timeScale), repeatable run to run.
namespace UnityEngine
{
    public static class Time
    {
        /// Real seconds a frame lasts (50 frames a second unless the driver sets another rate).
        public static float FrameStep = 0.02f;
        public static float deltaTime = 0f;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float time;
        public static float fixedTime;
        public static float realtimeSinceStartup;
        public static int frameCount;
        internal static float levelLoadTime;

        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static void Reset() {
            FrameStep = 0.02f;
            deltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            time = 0f;
            fixedTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            levelLoadTime = 0f;
        }

        internal static void Advance() {
            frameCount++;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            realtimeSinceStartup += FrameStep;
        }
    }
}
