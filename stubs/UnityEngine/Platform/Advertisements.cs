// Stand-in for UnityEngine.Advertisements (legacy Unity Ads; Unity cannot be had here): every ad is an ad of no length that finishes. Ready once initialized; Show answers the result callback at once, within the call (Finished; Failed if not initialized).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public enum PlacementState { Ready, NotAvailable }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return Application.platform == RuntimePlatform.Android; } }

        public static bool isInitialized { get; private set; }

        public static string version { get { return "2.0.8 (stand-in: no ads are fetched)"; } }

        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

        public static PlacementState GetPlacementState(string placementId = null)
        {
            return isInitialized ? PlacementState.Ready : PlacementState.NotAvailable;
        }

        public static bool IsReady(string placementId = null) { return GetPlacementState(placementId) == PlacementState.Ready; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
        }
    }
}
