/*
 * Each test seeds saved progress, account JSON, fake Google Play scores or highscore table
 * entries, opens the menu, taps its buttons and runs the engine loop, then reads coins, cloud
 * variables, leaderboard rows and achievement state. Setup calls always come before OpenMenu or
 * OpenLeaderboard. LogIn drives the benefits panel into the Facebook login. Rows then reads the
 * built panel as text of the form "placement name score".
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Amazon.DynamoDBv2.DataModel;
using CloudOnce;
using CloudOnce.Internal.Utils;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;
using Achievement = CloudOnce.Achievements;

namespace WildCity.Tests
{
    // The leaderboard tab: Facebook login, the leaderboard of friends, NPCs and the global board, friend rewards,
    // the Google Play Games popup, and the achievements.
    public class SocialTests : MenuTest
    {
        /// <summary>
        /// Leaderboard id the Social fake's reported scores go under; the global filter lists what
        /// was reported here.
        /// </summary>
        const string Board = "Highscore_International";
        /// <summary>
        /// Account fragment for SaveAccounts: the player's Google Play id g1, the one
        /// Social.ReportScoreForTest uses for the player's own score.
        /// </summary>
        const string GooglePlayer = "\"googlePlay\": {\"id\": \"g1\", \"name\": \"Me Google\"}";
        /// <summary>
        /// The Facebook account with friends f1 and f2; SavePlayer keys their table scores by these
        /// ids, which is how Fred and Gina get their scores on the board.
        /// </summary>
        const string FacebookPlayer = "\"facebook\": {\"id\": \"me1\", \"name\": \"Me Player\", \"friends\": [{\"id\": \"f1\", \"name\": \"Fred\"}, {\"id\": \"f2\", \"name\": \"Gina\"}]}";

        // A player of level 3 with 100 coins and a highscore of 2000, whose Facebook friends Fred and Gina play too
        // (their devices saved their highscores, 3500 and 1000, in the highscore table).
        static void SavePlayer()
        {
            SaveProgress(3, 100);
            CloudVariables.Highscore = 2000;
            SaveAccounts(FacebookPlayer);
            // Entries go in under the friends' Facebook ids, so the friend leaderboard reads Fred
            // as 3,500 and Gina as 1,000.
            var table = new DynamoDBContext(null);
            table.SaveAsync(new FacebookHandler.ScoreEntry("f1", 3500));
            table.SaveAsync(new FacebookHandler.ScoreEntry("f2", 1000));
        }

        /// <summary>
        /// One second lets the tab switch finish before anything on the leaderboard is tapped or
        /// read.
        /// </summary>
        void OpenLeaderboard()
        {
            OpenMenu();
            Assert.True(Tap("NavLeaderboard"));
            EngineLoop.RunFor(1f);
        }

        // The Facebook button of the leaderboard, the benefits panel, its login button.
        void LogIn()
        {
            Assert.True(Tap(Scene.FacebookLoginButton));
            Assert.True(Get<GameObject>(Scene.Facebook, "_facebookBenefitsPanel").activeSelf);
            Assert.True(Tap("Login"));
            // Two seconds cover the login and the leaderboard build that follows it, which the
            // callers' assertions read.
            EngineLoop.RunFor(2f);
        }

        /// <summary>
        /// Child order of the panel, so Rows lists placements top to bottom.
        /// </summary>
        FBUsers[] Entries { get { return Get<GameObject>(Scene.Facebook, "_leaderboardPanel").GetComponentsInChildren<FBUsers>(); } }

        /// <summary>
        /// One string per entry, such as "1. Fred 3,500", comparable to whole expected arrays.
        /// </summary>
        string[] Rows { get { return Entries.Select(u => Get<Text>(u, "_placement").text + " " + Get<Text>(u, "_name").text + " " + Get<Text>(u, "_score").text).ToArray(); } }

        /// <summary>
        /// Single fails the test if the name is missing or shown twice.
        /// </summary>
        FBUsers Row(string name) { return Entries.Single(u => Get<Text>(u, "_name").text == name); }

        /// <summary>
        /// Checks only the component's own object, not whether its parents are active.
        /// </summary>
        static bool Shown(object target, string field) { return Get<Component>(target, field).gameObject.activeSelf; }

        /// <summary>
        /// Batch-gets one key, steps one frame for the async result and gives -1 when the table has
        /// no entry for that id.
        /// </summary>
        static int TableScore(string playerId)
        {
            var get = new DynamoDBContext(null).CreateBatchGet<FacebookHandler.ScoreEntry>();
            get.AddKey(playerId);
            get.ExecuteAsync();
            EngineLoop.Step();
            return get.Results.Select(e => e.Score).DefaultIfEmpty(-1).Single();
        }

        [Fact]
        public void FacebookLoginFillsTheLeaderboardWithFriendsNpcsAndGlobalRanks()
        {
            // Gus has 5000 and the player's Google id 2000, so the global filter later shows
            // exactly these two.
            Social.AddPlayerForTest("g2", "Gus", false);
            Social.ReportScoreForTest("g2", 5000, Board);
            Social.ReportScoreForTest("g1", 2000, Board);
            SavePlayer();
            SaveAccounts(GooglePlayer, FacebookPlayer);
            OpenLeaderboard();
            LogIn();

            Assert.True(FB.IsLoggedIn);
            // The 100 saved coins plus the 1000 login bonus.
            Assert.Equal(1100, PlayerInventory.Coins);
            Assert.True(CloudVariables.FacebookConnectDone);
            Assert.False(Scene.FacebookLoginButton.gameObject.activeSelf);
            Assert.True(Scene.FacebookInviteButton.gameObject.activeSelf);
            // the NPCs rank among the friends
            Assert.Equal(new[] { "1. Fred 3,500", "2. Paul 3,000", "3. Me Player 2,000", "4. Lisa 1,500", "5. Gina 1,000", "6. Max 700", "7. Anna 300", "8. Tom 100" }, Rows);
            // After login the player's highscore is written to the table under the Facebook id
            // me1.
            Assert.Equal(2000, TableScore("me1"));

            // The global board lists only the Google scores reported to Board, without NPCs or
            // Facebook friends.
            Assert.True(Tap(Scene.LeaderboardFilter.GlobalFilterButton));
            EngineLoop.Step();
            Assert.Equal(new[] { "1. Gus 5,000", "2. Me Player 2,000" }, Rows);
            Assert.True(Tap(Scene.LeaderboardFilter.FriendFilterButton));
            EngineLoop.Step();
            // Back on friends: two friends, the player and five NPCs.
            Assert.Equal(8, Rows.Length);
        }

        // The menu's handler takes over the kept one's friends and destroys it before its scripts run again.
        [Fact]
        public void BackInTheMenuOnlyItsOwnFacebookHandlerRuns()
        {
            SavePlayer();
            OpenLeaderboard();
            LogIn();
            var kept = Scene.Facebook;
            // Reloads the menu; RunUntil waits up to 300 frames for the scene to hold a new
            // handler.
            _WildCity.Map.MapManager.LoadMenuLevel();
            Assert.True(EngineLoop.RunUntil(() => Scene.Facebook != kept, 300));

            Assert.Equal(new[] { Scene.Facebook }, Object.FindObjectsOfType<FacebookHandler>());
            // The new handler holds the same eight entries the kept one showed.
            Assert.Equal(8, Scene.Facebook.FriendList.Count);
        }

        [Fact]
        public void WithoutAnAccountLoginIsCancelledAndTheBonusIsPaidOnce()
        {
            // No SaveAccounts, so the login has no account and is cancelled; the player's row then
            // reads "Your score" among the NPCs.
            SaveProgress(3, 100);
            CloudVariables.Highscore = 2000;
            OpenLeaderboard();
            LogIn();
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(100, PlayerInventory.Coins);
            Assert.False(CloudVariables.FacebookConnectDone);
            Assert.True(Scene.FacebookLoginButton.gameObject.activeSelf);
            Assert.Equal(new[] { "1. Paul 3,000", "2. Your score 2,000", "3. Lisa 1,500", "4. Max 700", "5. Anna 300", "6. Tom 100" }, Rows);

            // the settings' Facebook toggle: in without the benefits panel, out, in again without a second bonus
            SaveAccounts("\"facebook\": {\"id\": \"me1\", \"name\": \"Me Player\"}");
            // Settings are reached from the run tab.
            Assert.True(Tap("NavRun"));
            EngineLoop.RunFor(1f);
            Assert.True(Tap(Scene.SettingsButton));
            var label = Scene.FacebookToggle.GetComponentInChildren<Text>();
            Assert.Equal("Sign in", label.text);
            Assert.True(Tap(Scene.FacebookToggle));
            EngineLoop.RunFor(2f);
            Assert.True(FB.IsLoggedIn);
            Assert.False(Get<GameObject>(Scene.Facebook, "_facebookBenefitsPanel").activeSelf);
            // The first successful connection pays the 1000 bonus.
            Assert.Equal(1100, PlayerInventory.Coins);
            Assert.Contains("2. Me Player 2,000", Rows);
            Assert.True(Tap(Scene.FacebookToggle));
            EngineLoop.RunFor(2f);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal("Sign in", label.text);
            Assert.True(Scene.FacebookLoginButton.gameObject.activeSelf);
            Assert.False(Scene.FacebookInviteButton.gameObject.activeSelf);
            Assert.Contains("2. Your score 2,000", Rows);
            Assert.True(Tap(Scene.FacebookToggle));
            EngineLoop.RunFor(2f);
            Assert.True(FB.IsLoggedIn);
            // A second connection pays no second bonus: the coins stay at 1100.
            Assert.Equal(1100, PlayerInventory.Coins);
        }

        [Fact]
        public void AFriendWith2500MorePointsGivesARewardOnceFromHisEntry()
        {
            SavePlayer();
            OpenLeaderboard();
            LogIn();
            // The badge counts rewards ready to collect: only Fred's 3500 has passed the 2,500
            // mark, Gina's 1000 has not.
            var badge = Get<Component>(Scene.FriendRewardsBadge, "_panel").gameObject;
            Assert.True(badge.activeSelf);
            Assert.Equal("1", Get<Text>(Scene.FriendRewardsBadge, "_text").text);
            Assert.False(Shown(Row("Paul"), "_collectFriendRewardButton")); // an NPC with 3000
            Assert.False(Shown(Row("Gina"), "_collectFriendRewardButton")); // 1000 of 2500
            Assert.Equal("2,500", Get<Text>(Row("Gina"), "_nextFriendRewardScoreText").text);

            // A fixed seed makes the drawn reward repeatable; the test accepts 50 to 600 coins
            // over the 1100.
            UnityEngine.Random.InitState(5);
            Assert.True(Tap(Get<Component>(Row("Fred"), "_collectFriendRewardButton")));
            EngineLoop.RunFor(1f);
            OpenAllItems();
            Assert.InRange(PlayerInventory.Coins, 1100 + 50, 1100 + 600);
            // The collected friend's id and his score at collection are kept base64-encoded, so
            // his next reward waits for 5,000.
            Assert.Equal("{\"keys\":[\"f1\"],\"values\":[3500]}", CloudOnceUtils.FromBase64StringToString(CloudVariables.FriendRewardScores));
            EngineLoop.RunFor(1f);
            Assert.False(badge.activeSelf);

            // the leaderboard built again: no collect button for Fred until he has 5000
            Assert.True(Tap(Scene.LeaderboardFilter.GlobalFilterButton));
            // Switching to global and back to friends builds the rows again from the stored reward
            // scores.
            Assert.True(Tap(Scene.LeaderboardFilter.FriendFilterButton));
            EngineLoop.Step();
            Assert.False(Shown(Row("Fred"), "_collectFriendRewardButton"));
            Assert.True(Shown(Row("Fred"), "_nextFriendRewardPanel"));
            Assert.Equal("5,000", Get<Text>(Row("Fred"), "_nextFriendRewardScoreText").text);
            Assert.Equal(0, Scene.Facebook.FriendRewardsAvailable);
        }

        [Fact]
        public void GooglePlayGamesPopupStaysOpenUnderItsOverlaysAndSignsOut()
        {
            // Only a Google account, so the player's row shows the Google name.
            SaveAccounts(GooglePlayer);
            Social.ReportScoreForTest("g1", 2000, Board);
            SaveProgress(3);
            CloudVariables.Highscore = 2000;
            OpenLeaderboard();
            Assert.Contains("2. Me Google 2,000", Rows);
            Assert.True(Tap(Scene.GooglePlayGamesButton));
            Assert.True(Scene.GooglePlayGames.IsShown());
            Assert.True(Tap("Achievements"));
            Assert.True(Tap("Leaderboards"));
            Assert.True(Scene.GooglePlayGames.IsShown() && Cloud.IsSignedIn);
            // Escape closes the popup after the achievements and leaderboards overlays were opened
            // from it.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Step();
            Assert.False(Scene.GooglePlayGames.IsShown());

            Assert.True(Tap(Scene.GooglePlayGamesButton));
            // Signing out closes the popup; after two seconds the player's row falls back to "Your
            // score".
            Assert.True(Tap("SignOut"));
            Assert.False(Scene.GooglePlayGames.IsShown());
            Assert.False(Cloud.IsSignedIn);
            EngineLoop.RunFor(2f);
            Assert.Contains("2. Your score 2,000", Rows);
        }

        /// <summary>
        /// Reads the named static field of CloudOnce's Achievements by reflection; a wrong id fails
        /// with an exception.
        /// </summary>
        static UnifiedAchievement A(string id) { return (UnifiedAchievement)typeof(Achievement).GetField(id).GetValue(null); }

        [Fact]
        public void AchievementsUnlockTierByTierWhenSignedIn()
        {
            SaveAccounts(GooglePlayer);
            SaveProgress(3);
            CloudVariables.Highscore = 2000;
            OpenMenu();
            // Four seconds let the leaderboard build and report the achievements.
            EngineLoop.RunFor(4f);
            // the leaderboard: four NPCs below the player (tiers at 1, 3, 9)
            Assert.True(A("FriendsBeatenT1").IsUnlocked && A("FriendsBeatenT2").IsUnlocked);
            Assert.False(A("FriendsBeatenT3").IsUnlocked);
            Assert.True(A("FriendsBeatenT3").IsRevealed);
            // Four NPCs beaten of the third tier's nine is 44.4%, so 44 or 45 is accepted.
            Assert.InRange(A("FriendsBeatenT3").Progress, 44, 45);
            Assert.False(A("FriendsBeatenT4").IsRevealed);
        }

        [Fact]
        public void DaysPlayedCountOncePerDay()
        {
            SaveAccounts(GooglePlayer);
            SaveProgress(3);
            OpenMenu();
            EngineLoop.RunFor(3f);
            Assert.Equal(1, CloudVariables.DaysPlayed);
            // One day played of the second tier's two is 50%.
            Assert.Equal(50, A("DaysPlayedT2").Progress);

            CloudVariables.LastPlayDay--; // last played the day before
            // Coming back from a run starts the menu again, which counts the changed last day.
            BackFromRun();
            EngineLoop.RunFor(3f);
            Assert.Equal(2, CloudVariables.DaysPlayed);
            Assert.True(A("DaysPlayedT2").IsUnlocked);
            // Two days of the third tier's five is 40%.
            Assert.Equal(40, A("DaysPlayedT3").Progress);

            // Kept so the last check knows whether the run crossed midnight.
            int day = CloudVariables.LastPlayDay;
            BackFromRun();
            EngineLoop.RunFor(3f);
            Assert.Equal(CloudVariables.LastPlayDay == day ? 2 : 3, CloudVariables.DaysPlayed); // a third day only past midnight
        }
    }
}
