// Stand-in for GooglePlayGames.PlayGamesPlatform (the Google Play Games plugin is not here): the engine stand-in's local
// sign-in service under this name (not signed in unless accounts.json in the data folder has a Google Play user);
// Activate makes it Social.Active.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform _instance;

        public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}
