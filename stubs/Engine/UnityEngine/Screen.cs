// Stand-in for UnityEngine.Screen: a 1080 x 1920 portrait screen whose safe area is the whole screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static Rect safeArea => new Rect(0f, 0f, width, height);

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }
}
