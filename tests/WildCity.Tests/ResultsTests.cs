using _WildCity.Rewards;
using CloudOnce;
using GameAnalyticsSDK;
using System.Linq;
using SmartLocalization;
using Google2u;
using _WildCity.Map;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // The results after a run: score, the coins added to the funds, a reward box for the distance walked, the level
    // progress and the highscore; a touch leaves them for the menu.
    public class ResultsTests : RunEndTest
    {
        /// <summary>
        /// Level 4 is reached and all four tutorial boxes are given, so level 5 is the next level
        /// to win and distance boxes are due.
        /// </summary>
        public ResultsTests()
        {
            CloudVariables.LevelReached = 4;
            CloudVariables.TutorialBoxIndex = 4;
        }

        static string ContinueText { get { return ((UnityEngine.UI.Text)Get(Scene.ResultsMenu, "_continueButtonText")).text; } }

        // Reaching the last row wins the level: the animal stops with the level's length scored, and the results show
        // the score as a new highscore, the coins, the distance box and the new level, all of them saved.
        [Fact]
        public void WinningShowsScoreCoinsTheDistanceBoxAndTheNewLevelAndSavesThem()
        {
            // With the 30 already walked, the won level's rows pass the first distance box (at
            // 60), so a Small chest is given and the count starts over at 0.
            CloudVariables.DistanceSinceLastRewardBox = 30;
            StartLevel(5, 6, empty: true);
            Win();

            var score = Scene.ScoreManager;
            Assert.True(Player.IsDead);
            Assert.Equal(DifficultyManager.LevelLength, score.ScoreLevel);
            Assert.True(Shown("WonTextHolder"));
            Assert.True(Shown("NewHighscore"));
            Assert.Equal((uint)score.ScoreTotal, CloudVariables.Highscore);
            // The score is shown with invariant thousands separators, e.g. 12345 as "12,345".
            Assert.Equal(score.ScoreTotal.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture), Text("Score"));
            // The new highscore also goes to the leaderboard entry that CloudOnce keeps in
            // PlayerPrefs.
            Assert.Equal(CloudVariables.Highscore.ToString(), PlayerPrefs.GetString("CloudOnce:Leaderboard.Highscore_International"));
            Assert.True(score.CoinCount > 0);
            Assert.Equal(score.CoinCount.ToString(), Text("Coins"));
            Assert.Equal(score.CoinCount, PlayerInventory.Coins);
            Assert.Equal("Small chest", Text("RewardBoxName"));
            Assert.Contains(RewardBoxesInventory.Instance.RewardBoxes, b => b.BoxType == GSBoxConfig.rowIds.Small);
            Assert.Equal(0, CloudVariables.DistanceSinceLastRewardBox);
            Assert.Equal(5, CloudVariables.LevelReached);
            Assert.Equal(5, MapManager.LastPlayedLevel);
            Assert.True(Shown("NewLevelUnlocked"));

            EngineLoop.RunFor(1f);
            Tap();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(MapManager.MenuSceneName, ActiveScene);
            // The analytics event for a won level starts with "Complete:Level.5:".
            Assert.Contains(GameAnalytics.RecordedEvents, e => e.EventId.StartsWith("Complete:Level.5:"));
        }

        // With ten coins or more the results offer to double them: the button plays an ad, which adds the run's coins
        // once more.
        [Fact]
        public void TheDoubleCoinsButtonPlaysAnAdThatAddsTheRunsCoinsOnceMore()
        {
            StartLevel(5, 1, empty: true);
            // Ten coins is the least that offers the double coins button.
            for (int i = 0; i < 10; i++) Scene.ScoreManager.OnCoinCollected();
            DieAtRow(5);
            // A death before row 10 skips the continue screen, so the results come within these
            // three seconds.
            EngineLoop.RunFor(3f);
            int coins = Scene.ScoreManager.CoinCount;
            Assert.Equal(coins, PlayerInventory.Coins);

            Assert.True(Click("DoubleCoinsButton"));
            // Time for the ad to play and report success.
            EngineLoop.RunFor(2.5f);
            Assert.Equal(2 * coins, PlayerInventory.Coins);
            Assert.Contains("[GameAnalytics] design adwatched:doublecoins:success = 1", Log);
            Assert.Equal((2 * coins).ToString(), Text("Coins"));
            Tap();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(MapManager.MenuSceneName, ActiveScene);
        }

        // A lost run's results come once: at once before row 10, from row 10 on when the continue screen is skipped or
        // its countdown runs out, with a hint; they add the run's coins and distance once, and a score below the
        // highscore keeps it. A distance box comes once the distance passes the next box's (the chest on the continue
        // screen's distance bar), and not while the tutorial's boxes (given for won levels) come first. Leaving lost
        // results reports the level failed, also when a finger was on the screen as they came.
        [Fact]
        public void LostRunsAddCoinsAndDistanceOnceAndADistanceBoxComesWhenItsDistanceIsPassed()
        {
            // The highscore is set far above this run's score, so it must be kept and no new
            // highscore is shown.
            CloudVariables.Highscore = 100000;
            CloudVariables.DistanceSinceLastRewardBox = 50;
            StartLevel(5, 1, empty: true);
            DieAtRow(5);
            Assert.False(Scene.ContinueMenu.gameObject.activeSelf);
            EngineLoop.RunFor(3f);
            Assert.True(Shown("LostTextHolder"));
            Assert.Contains(Text("Hint"), LanguageManager.Instance.GetKeysWithinCategory("Hint.").Select(LanguageManager.Instance.GetTextValue));
            Assert.False(Shown("RewardBoxParent"));
            Assert.Equal("Continue", ContinueText);
            // Dying at row 5 counts 6 rows: 50 + 6 = 56, still short of the box at 60.
            Assert.Equal(56, CloudVariables.DistanceSinceLastRewardBox);
            int funds = Scene.ScoreManager.CoinCount;
            Assert.Equal(funds, PlayerInventory.Coins);
            Assert.Equal(100000u, CloudVariables.Highscore);
            Assert.False(Shown("NewHighscore"));
            // A lost run shows the rows reached over the level's length, e.g. "6/" and the length.
            Assert.Equal("6/" + DifficultyManager.LevelLength, Text("Score"));

            StartLevel(5, 1, empty: true);
            DieAtRow(12);
            var chest = (RectTransform)GameObject.Find("DistanceBarChest").transform;
            // The 500-wide distance bar puts the chest where the next box falls. With 56 walked,
            // the box at 60 lies 4 rows past row 12, so x = 500 * 16 / length.
            Assert.Equal(500f * (12 + 60 - 56) / Map.LevelLength, chest.anchoredPosition.x, 3);
            Assert.True(Click("SkipButton"));
            EngineLoop.RunFor(6f);
            Assert.True(Shown("RewardBoxParent"));
            Assert.Equal("Get reward", ContinueText);
            // 56 + 13 = 69 passes 60, so a box is given, the count is reset to 0 and the next
            // distance row (index 1) is due.
            Assert.Equal(0, CloudVariables.DistanceSinceLastRewardBox);
            Assert.Equal(1, CloudVariables.RewardBoxIndex);
            funds += Scene.ScoreManager.CoinCount;
            Assert.Equal(funds, PlayerInventory.Coins);

            // Tutorial box index 3 means a tutorial box is still owed, so no distance box comes
            // even though 100 + 13 passes the next box's distance.
            CloudVariables.TutorialBoxIndex = 3;
            CloudVariables.DistanceSinceLastRewardBox = 100;
            StartLevel(5, 1, empty: true);
            DieAtRow(12);
            Assert.True(Scene.ContinueMenu.gameObject.activeSelf);
            Assert.False(Shown("DistanceBarChest"));
            // A finger stays on the screen every step until the continue countdown runs out by
            // itself (a bound of 300).
            Assert.True(EngineLoop.RunUntil(() => { Input.AddTouch(0, TouchPoint, TouchPhase.Moved); return Scene.DeathMenu.gameObject.activeSelf; }, 300));
            Assert.False(Scene.ContinueMenu.gameObject.activeSelf);
            Assert.True(Scene.DeathMenu.gameObject.activeSelf);
            Assert.False(Shown("RewardBoxParent"));
            Assert.Equal(113, CloudVariables.DistanceSinceLastRewardBox);
            // Only the chest from the second run is in the slots.
            Assert.Single(RewardBoxesInventory.Instance.RewardBoxes, b => !b.IsEmptyBox);
            Assert.Equal(funds + Scene.ScoreManager.CoinCount, PlayerInventory.Coins);

            EngineLoop.RunFor(2f);
            Tap();
            EngineLoop.RunFor(0.5f);
            Assert.Equal(MapManager.MenuSceneName, ActiveScene);
            // Dying at row 12 reports distance 13, and leaving reports the failure even with the
            // finger held as the results came.
            Assert.Contains(GameAnalytics.RecordedEvents, e => e.EventId.StartsWith("Fail:Level.5:Distance.13"));
        }
    }
}
