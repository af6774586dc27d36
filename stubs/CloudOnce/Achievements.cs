// Stand-in for the game's CloudOnce.Achievements and Leaderboards (CloudOnce generates them per game) and CloudOnce's
// UnifiedAchievement and UnifiedLeaderboard (the CloudOnce asset is not here). Achievement progress (percent, never
// going down) and the revealed flag are kept in PlayerPrefs ("CloudOnce:Achievement.<id>", "CloudOnce:Revealed.<id>");
// like the real service they need a signed-in user. A leaderboard keeps the best score submitted on this device
// ("CloudOnce:Leaderboard.<id>") and reports each score to the engine's Social stand-in when signed in.
using System;
using System.Globalization;
using UnityEngine;

namespace CloudOnce
{
    public class UnifiedAchievement
    {
        readonly string _id;

        internal UnifiedAchievement(string id) { _id = id; }

        public double Progress { get { return PlayerPrefs.GetFloat("CloudOnce:Achievement." + _id, 0f); } }

        public bool IsUnlocked { get { return Progress >= 100.0; } }

        public bool IsRevealed
        {
            get { return IsUnlocked || PlayerPrefs.GetInt("CloudOnce:Revealed." + _id, 0) != 0; }
        }

        public void Reveal()
        {
            if (!SignedIn("reveal")) return;
            PlayerPrefs.SetInt("CloudOnce:Revealed." + _id, 1);
        }

        // Progress is current / goal in percent; reaching 100 unlocks.
        public void Increment(double current, double goal)
        {
            if (!SignedIn("increment")) return;
            var percent = goal <= 0 ? 100.0 : Math.Min(100.0, Math.Max(0.0, current / goal * 100.0));
            if (percent <= Progress) return;
            PlayerPrefs.SetFloat("CloudOnce:Achievement." + _id, (float)percent);
            if (IsUnlocked) Debug.Log("CloudOnce: achievement " + _id + " unlocked");
        }

        bool SignedIn(string action)
        {
            if (Cloud.IsSignedIn) return true;
            Debug.Log("CloudOnce: cannot " + action + " achievement " + _id + ", nobody is signed in");
            return false;
        }
    }

    public class UnifiedLeaderboard
    {
        internal UnifiedLeaderboard(string id) { ID = id; }

        public string ID { get; private set; }

        public void SubmitScore(long score, Action<CloudRequestResult<bool>> onComplete)
        {
            var key = "CloudOnce:Leaderboard." + ID;
            long best;
            var c = CultureInfo.InvariantCulture;
            if (!long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, c, out best) || score > best)
                PlayerPrefs.SetString(key, score.ToString(c));
            if (!Cloud.IsSignedIn)
            {
                Answer(onComplete, false, "Can't submit score to " + ID + ", nobody is signed in");
                return;
            }
            Social.ReportScore(score, ID, success => Answer(onComplete, success, success ? "" : "Submitting the score failed"));
        }

        static void Answer(Action<CloudRequestResult<bool>> onComplete, bool result, string error)
        {
            if (onComplete != null) onComplete(new CloudRequestResult<bool>(result, error));
        }
    }

    public static class Leaderboards
    {
        public static readonly UnifiedLeaderboard Highscore_International =
            new UnifiedLeaderboard("Highscore_International");
    }

    public static class Achievements
    {
        public static readonly UnifiedAchievement PowerupUseT1 = new UnifiedAchievement("PowerupUseT1");
        public static readonly UnifiedAchievement PowerupUseT2 = new UnifiedAchievement("PowerupUseT2");
        public static readonly UnifiedAchievement PowerupUseT3 = new UnifiedAchievement("PowerupUseT3");
        public static readonly UnifiedAchievement PowerupUseT4 = new UnifiedAchievement("PowerupUseT4");
        public static readonly UnifiedAchievement PowerupUseT5 = new UnifiedAchievement("PowerupUseT5");
        public static readonly UnifiedAchievement LevelBeatenT1 = new UnifiedAchievement("LevelBeatenT1");
        public static readonly UnifiedAchievement LevelBeatenT2 = new UnifiedAchievement("LevelBeatenT2");
        public static readonly UnifiedAchievement LevelBeatenT3 = new UnifiedAchievement("LevelBeatenT3");
        public static readonly UnifiedAchievement LevelBeatenT4 = new UnifiedAchievement("LevelBeatenT4");
        public static readonly UnifiedAchievement LevelBeatenT5 = new UnifiedAchievement("LevelBeatenT5");
        public static readonly UnifiedAchievement AnimalCollectorT1 = new UnifiedAchievement("AnimalCollectorT1");
        public static readonly UnifiedAchievement AnimalCollectorT2 = new UnifiedAchievement("AnimalCollectorT2");
        public static readonly UnifiedAchievement AnimalCollectorT3 = new UnifiedAchievement("AnimalCollectorT3");
        public static readonly UnifiedAchievement AnimalCollectorT4 = new UnifiedAchievement("AnimalCollectorT4");
        public static readonly UnifiedAchievement AnimalCollectorT5 = new UnifiedAchievement("AnimalCollectorT5");
        public static readonly UnifiedAchievement PowerupCollectorT1 = new UnifiedAchievement("PowerupCollectorT1");
        public static readonly UnifiedAchievement PowerupCollectorT2 = new UnifiedAchievement("PowerupCollectorT2");
        public static readonly UnifiedAchievement PowerupCollectorT3 = new UnifiedAchievement("PowerupCollectorT3");
        public static readonly UnifiedAchievement PowerupCollectorT4 = new UnifiedAchievement("PowerupCollectorT4");
        public static readonly UnifiedAchievement PowerupCollectorT5 = new UnifiedAchievement("PowerupCollectorT5");
        public static readonly UnifiedAchievement AnimalUpgraderT1 = new UnifiedAchievement("AnimalUpgraderT1");
        public static readonly UnifiedAchievement AnimalUpgraderT2 = new UnifiedAchievement("AnimalUpgraderT2");
        public static readonly UnifiedAchievement AnimalUpgraderT3 = new UnifiedAchievement("AnimalUpgraderT3");
        public static readonly UnifiedAchievement AnimalUpgraderT4 = new UnifiedAchievement("AnimalUpgraderT4");
        public static readonly UnifiedAchievement AnimalUpgraderT5 = new UnifiedAchievement("AnimalUpgraderT5");
        public static readonly UnifiedAchievement PowerupUpgraderT1 = new UnifiedAchievement("PowerupUpgraderT1");
        public static readonly UnifiedAchievement PowerupUpgraderT2 = new UnifiedAchievement("PowerupUpgraderT2");
        public static readonly UnifiedAchievement PowerupUpgraderT3 = new UnifiedAchievement("PowerupUpgraderT3");
        public static readonly UnifiedAchievement PowerupUpgraderT4 = new UnifiedAchievement("PowerupUpgraderT4");
        public static readonly UnifiedAchievement PowerupUpgraderT5 = new UnifiedAchievement("PowerupUpgraderT5");
        public static readonly UnifiedAchievement LifesUsedT1 = new UnifiedAchievement("LifesUsedT1");
        public static readonly UnifiedAchievement LifesUsedT2 = new UnifiedAchievement("LifesUsedT2");
        public static readonly UnifiedAchievement LifesUsedT3 = new UnifiedAchievement("LifesUsedT3");
        public static readonly UnifiedAchievement LifesUsedT4 = new UnifiedAchievement("LifesUsedT4");
        public static readonly UnifiedAchievement LifesUsedT5 = new UnifiedAchievement("LifesUsedT5");
        public static readonly UnifiedAchievement DaysPlayedT1 = new UnifiedAchievement("DaysPlayedT1");
        public static readonly UnifiedAchievement DaysPlayedT2 = new UnifiedAchievement("DaysPlayedT2");
        public static readonly UnifiedAchievement DaysPlayedT3 = new UnifiedAchievement("DaysPlayedT3");
        public static readonly UnifiedAchievement DaysPlayedT4 = new UnifiedAchievement("DaysPlayedT4");
        public static readonly UnifiedAchievement DaysPlayedT5 = new UnifiedAchievement("DaysPlayedT5");
        public static readonly UnifiedAchievement FriendsBeatenT1 = new UnifiedAchievement("FriendsBeatenT1");
        public static readonly UnifiedAchievement FriendsBeatenT2 = new UnifiedAchievement("FriendsBeatenT2");
        public static readonly UnifiedAchievement FriendsBeatenT3 = new UnifiedAchievement("FriendsBeatenT3");
        public static readonly UnifiedAchievement FriendsBeatenT4 = new UnifiedAchievement("FriendsBeatenT4");
        public static readonly UnifiedAchievement FriendsBeatenT5 = new UnifiedAchievement("FriendsBeatenT5");
        public static readonly UnifiedAchievement RunsStartedT1 = new UnifiedAchievement("RunsStartedT1");
        public static readonly UnifiedAchievement RunsStartedT2 = new UnifiedAchievement("RunsStartedT2");
        public static readonly UnifiedAchievement RunsStartedT3 = new UnifiedAchievement("RunsStartedT3");
        public static readonly UnifiedAchievement RunsStartedT4 = new UnifiedAchievement("RunsStartedT4");
        public static readonly UnifiedAchievement RunsStartedT5 = new UnifiedAchievement("RunsStartedT5");
        public static readonly UnifiedAchievement LegendaryCollectorT1 = new UnifiedAchievement("LegendaryCollectorT1");
        public static readonly UnifiedAchievement LegendaryCollectorT2 = new UnifiedAchievement("LegendaryCollectorT2");
        public static readonly UnifiedAchievement LegendaryCollectorT3 = new UnifiedAchievement("LegendaryCollectorT3");
    }
}
