// Stand-in for the platform part of UnityEngine.Application, RuntimePlatform and NetworkReachability (Unity cannot be had here): an Android player whose network state and quit request the host and the tests see and set; OpenURL only logs the address (no browser or store here).
namespace UnityEngine
{
    // Unity's numbers, since a RuntimePlatform may be serialized in an asset.
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        static NetworkReachability _internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isPlaying { get { return true; } }

        // Kept as set (-1: the platform default); the frame loop's step length is the host's choice.
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability { get { return _internetReachability; } }

        // True once the game called Quit; the host stops on it (a test may clear it).
        public static bool QuitRequested { get; set; }

        public static void Quit() { QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // For the host and the tests.
        public static void SetInternetReachability(NetworkReachability value) { _internetReachability = value; }
    }
}
