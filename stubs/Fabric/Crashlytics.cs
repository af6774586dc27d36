// Stand-in for Fabric.Crashlytics.Crashlytics (the Fabric SDK is not here): Crash records and logs that a crash was
// asked for; the process goes on.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        // For the tests: how many times the game asked for a crash.
        public static int CrashesRequested { get; private set; }

        public static void Crash()
        {
            CrashesRequested++;
            Debug.Log("Crashlytics: crash requested (not carried out here)");
        }

        // For the tests.
        public static void ResetForTest() { CrashesRequested = 0; }
    }
}
