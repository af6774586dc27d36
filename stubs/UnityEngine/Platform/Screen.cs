// Stand-in for UnityEngine.Screen (Unity cannot be had here): the size and dpi of the simulated phone (1080 x 1920 portrait, 420 dpi).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        public static float dpi { get; } = 420f;
    }
}
