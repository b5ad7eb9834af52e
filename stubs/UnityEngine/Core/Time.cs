// Stand-in for UnityEngine: Time (a fixed 1/60 s frame step)
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unlike Unity, where a frame's step follows the real time that elapsed, every Advance
        /// here moves time by exactly this 1/60 s.
        /// </summary>
        internal const float frameStep = 1f / 60f;
        static float scale = 1f;

        public static float time { get { return Engine.inFixed ? fixedTime : frameTime; } }
        public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : frameStep * scale; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get { return frameCount > 0 ? frameStep : 0f; } }
        public static float fixedDeltaTime { get; set; } = frameStep;
        internal static float fixedTime;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        static float frameTime;

        internal static void Advance()
        {
            frameCount++;
            unscaledTime += frameStep;
            frameTime += frameStep * scale;
        }

        internal static void Reset()
        {
            frameCount = 0;
            unscaledTime = frameTime = fixedTime = 0f;
            scale = 1f;
            fixedDeltaTime = frameStep;
        }
    }
}
