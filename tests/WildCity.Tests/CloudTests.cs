using CloudOnce;
using GameAnalyticsSDK;
using SIS;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class CloudTests : GameTest
    {
        [Fact]
        public void ASignedInPlayerIsConnectedAtStartAndTheGameIsSavedToTheCloudVariables()
        {
            Social.SignInForTest("g-1", "Player One");
            CloudVariables.LevelReached = 3;
            DBManager.SetFunds("coins", 1200);
            DBManager.SetFunds("lifes", 4);
            StartApp();

            Assert.True(Cloud.IsSignedIn);
            Assert.True(CloudManager.Instance.GetCloudLoginStatus());
            EngineLoop.RunFor(1.5f); // CloudManager saves a second after the start
            Assert.Equal(1200, CloudVariables.Coins);
            Assert.Equal(4, CloudVariables.Lifes);
            Assert.Equal(1, CloudVariables.GameStartCount);
            Assert.False(string.IsNullOrEmpty(CloudVariables.UniqueID));
        }

        [Fact]
        public void AFailedSignInIsRememberedAndNotTriedAgainAtLaterStarts()
        {
            StartApp();
            Assert.False(Cloud.IsSignedIn);
            Assert.False(CloudManager.Instance.GetCloudLoginStatus());
            Assert.Equal(1, PlayerPrefs.GetInt("HasAbortedLogin"));

            Social.SignInForTest("g-1", "Player One"); // the account is there now, but the game does not ask
            StartApp();
            Assert.False(Cloud.IsSignedIn);
            Assert.Equal(1, PlayerPrefs.GetInt("HasAbortedLogin"));
        }

        [Fact]
        public void EveryStartAndReturnIsCountedAndTheUniqueIdIsMadeOnce()
        {
            StartApp();
            string id = CloudVariables.UniqueID;
            Assert.Equal(id, GameAnalytics.CustomId);

            GameAnalytics.ResetForTest();
            StartApp();
            Assert.Equal(id, CloudVariables.UniqueID);
            Assert.Equal(id, GameAnalytics.CustomId);
            Assert.Equal(2, CloudVariables.GameStartCount);

            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            Assert.Equal(3, CloudVariables.GameStartCount);
        }

        [Fact]
        public void SavesAreWrittenASecondAfterTheRequestThenHeldBackForTenSecondsOrUntilThePause()
        {
            CloudVariables.LevelReached = 0;
            _WildCity.QualityManager.CurrentQualityLevel = _WildCity.QualityManager.QualityLevel.Low;
            StartApp();
            string written = PlayerPrefs.GetString("CloudOnceDevString"); // a fresh install is written at once
            Assert.NotEqual("", written);
            EngineLoop.RunFor(0.8f);
            Assert.Equal(written, PlayerPrefs.GetString("CloudOnceDevString"));
            EngineLoop.RunFor(1f); // the save asked for a second after the start is written a second later
            Assert.NotEqual(written, written = PlayerPrefs.GetString("CloudOnceDevString"));

            DBManager.SetFunds("coins", 300);
            CloudManager.Instance.Save();
            Assert.Equal(300, CloudVariables.Coins);
            EngineLoop.RunFor(2f);
            Assert.Equal(written, PlayerPrefs.GetString("CloudOnceDevString"));
            EngineLoop.SendApplicationPause(true);
            Assert.NotEqual(written, written = PlayerPrefs.GetString("CloudOnceDevString"));

            CloudManager.Instance.Save();
            EngineLoop.SendApplicationPause(false);
            EngineLoop.RunFor(1f);
            Assert.Equal(written, PlayerPrefs.GetString("CloudOnceDevString"));
            EngineLoop.RunFor(8f); // the ten seconds are over
            Assert.NotEqual(written, PlayerPrefs.GetString("CloudOnceDevString"));
        }
    }
}
