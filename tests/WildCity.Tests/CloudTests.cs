using System;
using System.Globalization;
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
        const string GooglePlayer = "\"googlePlay\": {\"id\": \"g-1\", \"name\": \"Player One\"}";

        [Fact]
        public void ASignedInPlayerIsConnectedAtStartEachStartAndReturnIsCountedAndTheGameIsSaved()
        {
            SaveAccounts(GooglePlayer);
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
            string id = CloudVariables.UniqueID;
            Assert.False(string.IsNullOrEmpty(id));
            Assert.Equal(id, GameAnalytics.CustomId);

            // Cleared so that the CustomId check below proves the second start sets it again from
            // the saved UniqueID.
            GameAnalytics.ResetForTest();
            StartApp();
            Assert.Equal(id, CloudVariables.UniqueID);
            Assert.Equal(id, GameAnalytics.CustomId);
            Assert.Equal(2, CloudVariables.GameStartCount);

            // Each pause followed by a resume counts as one more start, taking the count from 2 to
            // 3.
            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            Assert.Equal(3, CloudVariables.GameStartCount);
        }

        [Fact]
        public void AFailedSignInIsRememberedAndNotTriedAgainAtLaterStarts()
        {
            StartApp();
            Assert.False(Cloud.IsSignedIn);
            Assert.False(CloudManager.Instance.GetCloudLoginStatus());
            // The abort is kept in PlayerPrefs, so a later start does not try to sign in again
            // even with an account present.
            Assert.Equal(1, PlayerPrefs.GetInt("HasAbortedLogin"));

            SaveAccounts(GooglePlayer); // the account is there now, but the game does not ask
            StartApp();
            Assert.False(Cloud.IsSignedIn);
            Assert.Equal(1, PlayerPrefs.GetInt("HasAbortedLogin"));
        }

        // The time the game was last written to disk.
        static DateTime Written { get { return DateTime.Parse(PlayerPrefs.GetString("CloudOnceDevString"), null, DateTimeStyles.RoundtripKind); } }

        // Runs the action, asserts that it wrote the game to disk, and returns the time of that write.
        static DateTime WrittenBy(Action action)
        {
            // The write time must fall between these two readings, so a write made before the
            // action fails the check.
            var before = DateTime.UtcNow;
            action();
            Assert.InRange(Written, before, DateTime.UtcNow);
            return Written;
        }

        [Fact]
        public void SavesAreWrittenASecondAfterTheRequestThenHeldBackForTenSecondsOrUntilThePause()
        {
            CloudVariables.LevelReached = 0;
            _WildCity.QualityManager.CurrentQualityLevel = _WildCity.QualityManager.QualityLevel.Low;
            // A fresh install is written during StartApp itself.
            var written = WrittenBy(() => StartApp()); // a fresh install is written at once
            EngineLoop.RunFor(0.8f);
            // 0.8 s after the start, the save asked for at the start has not been written yet.
            Assert.Equal(written, Written);
            written = WrittenBy(() => EngineLoop.RunFor(1f)); // the save asked for a second after the start is written a second later

            DBManager.SetFunds("coins", 300);
            CloudManager.Instance.Save();
            Assert.Equal(300, CloudVariables.Coins);
            EngineLoop.RunFor(2f);
            // This save, asked for about 1.8 s after the start, is still unwritten 2 s later; only
            // the pause writes it.
            Assert.Equal(written, Written);
            written = WrittenBy(() => EngineLoop.SendApplicationPause(true));

            CloudManager.Instance.Save();
            EngineLoop.SendApplicationPause(false);
            EngineLoop.RunFor(1f);
            // After the resume, the new request stays unwritten for another second.
            Assert.Equal(written, Written);
            // By here the game has run 0.8 + 1 + 2 + 1 + 8 = 12.8 s since the start.
            WrittenBy(() => EngineLoop.RunFor(8f)); // the ten seconds are over
        }
    }
}
