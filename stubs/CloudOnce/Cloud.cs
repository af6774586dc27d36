// Stand-in for CloudOnce.Cloud and CloudRequestResult<T> (the CloudOnce asset is not here).
// There is no cloud: cloud saving is off (CloudSaveEnabled false; OnCloudLoadComplete and OnNewCloudValues never come,
// and the game calls its own load-complete path), and the variables live in the local store (DataManager). Sign-in
// goes through the engine's Social stand-in: nobody is signed in unless accounts.json in the data folder has a Google
// Play user. Initialize answers at once, within the call: with autoSignIn it authenticates
// Social.localUser and raises OnSignedInChanged(true) or OnSignInFailed, then OnInitializeComplete.
using UnityEngine;
using UnityEngine.Events;
using CloudOnce.Internal;

namespace CloudOnce
{
    public static class Cloud
    {
        static bool _signedOut;

        public static event UnityAction<bool> OnSignedInChanged;
        public static event UnityAction<bool> OnCloudLoadComplete;
        public static event UnityAction<string[]> OnNewCloudValues;
        public static event UnityAction OnSignInFailed;
        public static event UnityAction OnInitializeComplete;

        public static bool IsSignedIn { get { return !_signedOut && Social.localUser.authenticated; } }

        public static bool CloudSaveEnabled { get { return false; } }

        public static void Initialize(bool cloudSaveEnabled, bool autoSignIn, bool autoCloudLoad)
        {
            if (autoSignIn)
            {
                Social.localUser.Authenticate(success =>
                {
                    if (success)
                    {
                        _signedOut = false;
                        if (OnSignedInChanged != null) OnSignedInChanged(true);
                    }
                    else
                    {
                        Debug.Log("CloudOnce: sign-in failed (no user signed in)");
                        if (OnSignInFailed != null) OnSignInFailed();
                    }
                });
            }
            if (OnInitializeComplete != null) OnInitializeComplete();
        }

        public static void SignOut()
        {
            var wasSignedIn = IsSignedIn;
            _signedOut = true;
            if (wasSignedIn && OnSignedInChanged != null) OnSignedInChanged(false);
        }

        public static class Storage
        {
            public static void Save() { DataManager.SaveToDisk(); }

            public static void DeleteAll() { DataManager.DeleteAll(); }
        }

        public static class Achievements
        {
            public static void ShowOverlay() { Debug.Log("CloudOnce: achievements overlay asked for (no UI here)"); }
        }

        public static class Leaderboards
        {
            public static void ShowOverlay(string id = "")
            {
                Debug.Log("CloudOnce: leaderboard overlay '" + id + "' asked for (no UI here)");
            }
        }
    }

    public class CloudRequestResult<T>
    {
        internal CloudRequestResult(T result, string error)
        {
            Result = result;
            Error = error;
        }

        public T Result { get; private set; }
        public string Error { get; private set; }
    }
}
