// Stand-in for Fabric.Crashlytics.Crashlytics (the Fabric SDK is not here): Crash logs that a crash was asked for;
// the process goes on.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
            Debug.Log("Crashlytics: crash requested (not carried out here)");
        }
    }
}
