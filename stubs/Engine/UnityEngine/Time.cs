// Stand-in for UnityEngine.Time: virtual game time, advanced by EngineLoop one fixed step a frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime => time;

        internal static void Advance(float step)
        {
            deltaTime = step;
            time += step;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
        }
    }
}
