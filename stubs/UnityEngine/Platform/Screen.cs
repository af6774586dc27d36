// Stand-in for UnityEngine.Screen and ScreenOrientation (Unity cannot be had here): the size and dpi of the simulated phone, set by the host (default 1080 x 1920 portrait, 420 dpi).
namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; private set; } = 420f;

        public static ScreenOrientation orientation
        {
            get { return height >= width ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft; }
        }

        // For the host and the tests.
        public static void SetSize(int w, int h)
        {
            width = w;
            height = h;
        }

        public static void SetDpi(float value) { dpi = value; }
    }
}
