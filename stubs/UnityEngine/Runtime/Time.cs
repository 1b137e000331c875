// Stand-in for Unity's Time and Screen: a fixed 0.02 s step per frame and a 1920x1080 screen.
namespace UnityEngine
{
    public static partial class Time
    {
        const float step = 0.02f;

        public static float time { get; private set; }
        public static float deltaTime => step;
        public static float fixedDeltaTime => step;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            if (frameCount > 0) time += step;
            frameCount++;
        }

        internal static void Clear() { time = 0; frameCount = 0; }
    }

    public static partial class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
