// Stand-in for the platform part of UnityEngine.Application, RuntimePlatform and NetworkReachability (Unity cannot be had here): an Android player on a local network, whose quit request the host and the tests see and set; OpenURL only logs the address (no browser or store here).
namespace UnityEngine
{
    // Unity's numbers, since a RuntimePlatform may be serialized in an asset.
    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isPlaying { get { return true; } }

        // Kept as set (-1: the platform default); the frame loop's step length is the host's choice.
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        // True once the game called Quit; the host stops on it (a test may clear it).
        public static bool QuitRequested { get; set; }

        public static void Quit() { QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }
}
