// Stand-in for the game's CloudOnce.CloudVariables (CloudOnce generates it per game; its settings are not here).
// Each variable is kept in the local store (DataManager, i.e. PlayerPrefs) under its own name; a variable never set
// reads as its default. Types and defaults follow the game's callers (e.g. LevelReached -1 before the first level is
// won; the DateTime ones MinValue, i.e. "available now").
using System;
using CloudOnce.Internal;

namespace CloudOnce
{
    /// <summary>
    /// Each property hands its own name and default to DataManager.Get and Set, so every read goes
    /// to PlayerPrefs and every write is stored there at once, without waiting for
    /// Cloud.Storage.Save. Because the key is the property's nameof, renaming a property makes it
    /// read its default again.
    /// </summary>
    public static class CloudVariables
    {
        // The highest level won; -1 until the first (tutorial) level is won.
        public static int LevelReached
        {
            get { return DataManager.Get(nameof(LevelReached), -1); }
            set { DataManager.Set(nameof(LevelReached), value); }
        }

        public static int Coins
        {
            get { return DataManager.Get(nameof(Coins), 0); }
            set { DataManager.Set(nameof(Coins), value); }
        }

        public static int Lifes
        {
            get { return DataManager.Get(nameof(Lifes), 0); }
            set { DataManager.Set(nameof(Lifes), value); }
        }

        public static uint Highscore
        {
            get { return DataManager.Get(nameof(Highscore), 0u); }
            set { DataManager.Set(nameof(Highscore), value); }
        }

        public static string ItemsInventory
        {
            get { return DataManager.Get(nameof(ItemsInventory), ""); }
            set { DataManager.Set(nameof(ItemsInventory), value); }
        }

        public static int SelectedPlayerAnimal
        {
            get { return DataManager.Get(nameof(SelectedPlayerAnimal), 0); }
            set { DataManager.Set(nameof(SelectedPlayerAnimal), value); }
        }

        public static string RewardBoxInventory
        {
            get { return DataManager.Get(nameof(RewardBoxInventory), ""); }
            set { DataManager.Set(nameof(RewardBoxInventory), value); }
        }

        public static string TutorialsDone
        {
            get { return DataManager.Get(nameof(TutorialsDone), ""); }
            set { DataManager.Set(nameof(TutorialsDone), value); }
        }

        public static DateTime FreeBoxAvailable
        {
            get { return DataManager.Get(nameof(FreeBoxAvailable), DateTime.MinValue); }
            set { DataManager.Set(nameof(FreeBoxAvailable), value); }
        }

        public static DateTime FreeLifesAvailable
        {
            get { return DataManager.Get(nameof(FreeLifesAvailable), DateTime.MinValue); }
            set { DataManager.Set(nameof(FreeLifesAvailable), value); }
        }

        public static DateTime PowerupBoxAvailable
        {
            get { return DataManager.Get(nameof(PowerupBoxAvailable), DateTime.MinValue); }
            set { DataManager.Set(nameof(PowerupBoxAvailable), value); }
        }

        public static DateTime SlotmachineAdSpinAvailable
        {
            get { return DataManager.Get(nameof(SlotmachineAdSpinAvailable), DateTime.MinValue); }
            set { DataManager.Set(nameof(SlotmachineAdSpinAvailable), value); }
        }

        // 1 is neutral (DifficultyManager clamps it to 0.5..2 and adds it minus 1).
        public static float DynamicDifficultyMultiplier
        {
            get { return DataManager.Get(nameof(DynamicDifficultyMultiplier), 1f); }
            set { DataManager.Set(nameof(DynamicDifficultyMultiplier), value); }
        }

        public static int TotalPlayerDistance
        {
            get { return DataManager.Get(nameof(TotalPlayerDistance), 0); }
            set { DataManager.Set(nameof(TotalPlayerDistance), value); }
        }

        public static int AccountValue
        {
            get { return DataManager.Get(nameof(AccountValue), 0); }
            set { DataManager.Set(nameof(AccountValue), value); }
        }

        public static uint LifesUsed
        {
            get { return DataManager.Get(nameof(LifesUsed), 0u); }
            set { DataManager.Set(nameof(LifesUsed), value); }
        }

        public static int PowerupsUsed
        {
            get { return DataManager.Get(nameof(PowerupsUsed), 0); }
            set { DataManager.Set(nameof(PowerupsUsed), value); }
        }

        public static string LevelStars
        {
            get { return DataManager.Get(nameof(LevelStars), ""); }
            set { DataManager.Set(nameof(LevelStars), value); }
        }

        public static int DistanceSinceLastRewardBox
        {
            get { return DataManager.Get(nameof(DistanceSinceLastRewardBox), 0); }
            set { DataManager.Set(nameof(DistanceSinceLastRewardBox), value); }
        }

        public static int TutorialBoxIndex
        {
            get { return DataManager.Get(nameof(TutorialBoxIndex), 0); }
            set { DataManager.Set(nameof(TutorialBoxIndex), value); }
        }

        public static int LastAreaRewadBoxLevel
        {
            get { return DataManager.Get(nameof(LastAreaRewadBoxLevel), 0); }
            set { DataManager.Set(nameof(LastAreaRewadBoxLevel), value); }
        }

        public static int RewardBoxIndex
        {
            get { return DataManager.Get(nameof(RewardBoxIndex), 0); }
            set { DataManager.Set(nameof(RewardBoxIndex), value); }
        }

        public static bool RewardBoxListFinished
        {
            get { return DataManager.Get(nameof(RewardBoxListFinished), false); }
            set { DataManager.Set(nameof(RewardBoxListFinished), value); }
        }

        public static bool FacebookConnectDone
        {
            get { return DataManager.Get(nameof(FacebookConnectDone), false); }
            set { DataManager.Set(nameof(FacebookConnectDone), value); }
        }

        public static string FriendRewardScores
        {
            get { return DataManager.Get(nameof(FriendRewardScores), ""); }
            set { DataManager.Set(nameof(FriendRewardScores), value); }
        }

        public static int AppRatingResponse
        {
            get { return DataManager.Get(nameof(AppRatingResponse), 0); }
            set { DataManager.Set(nameof(AppRatingResponse), value); }
        }

        public static DateTime LastAppRatingQuestion
        {
            get { return DataManager.Get(nameof(LastAppRatingQuestion), DateTime.MinValue); }
            set { DataManager.Set(nameof(LastAppRatingQuestion), value); }
        }

        public static int GameStartCount
        {
            get { return DataManager.Get(nameof(GameStartCount), 0); }
            set { DataManager.Set(nameof(GameStartCount), value); }
        }

        public static bool StarterPackageBought
        {
            get { return DataManager.Get(nameof(StarterPackageBought), false); }
            set { DataManager.Set(nameof(StarterPackageBought), value); }
        }

        public static string UniqueID
        {
            get { return DataManager.Get(nameof(UniqueID), ""); }
            set { DataManager.Set(nameof(UniqueID), value); }
        }

        public static int LastPlayDay
        {
            get { return DataManager.Get(nameof(LastPlayDay), 0); }
            set { DataManager.Set(nameof(LastPlayDay), value); }
        }

        public static int DaysPlayed
        {
            get { return DataManager.Get(nameof(DaysPlayed), 0); }
            set { DataManager.Set(nameof(DaysPlayed), value); }
        }

        // Off until the player agrees (TutorialManager turns it on when it asks).
        public static bool AllowNotifications
        {
            get { return DataManager.Get(nameof(AllowNotifications), false); }
            set { DataManager.Set(nameof(AllowNotifications), value); }
        }
    }
}
