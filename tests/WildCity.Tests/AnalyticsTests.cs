/*
 * Tests which game events reach GameAnalytics and which reach Adjust. Each test sets up saved
 * accounts and cloud variables, starts the app or opens the menu, and runs the engine loop. It
 * then compares the events the two SDK recorders captured, reading each recorder through a small
 * helper.
 */
using System.Linq;
using CloudOnce;
using com.adjust.sdk;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class AnalyticsTests : GameTest
    {
        static string[] Events(string category)
        {
            // Each event becomes "EventId=Value", so an event with no value ends in "=", as in
            // "animal:unlocked:Tiger=".
            return GameAnalytics.RecordedEvents.Where(e => e.Category == category).Select(e => e.EventId + "=" + e.Value).ToArray();
        }

        static string[] AdjustTokens()
        {
            return Adjust.TrackedEvents.Select(e => e.eventToken).ToArray();
        }

        [Fact]
        public void TheAppStartIsReportedToGameAnalyticsAndAdjust()
        {
            SaveAccounts("\"googlePlay\": {\"id\": \"g-1\", \"name\": \"Player One\"}");
            CloudVariables.LevelReached = 0;
            StartApp(() => 1 / 60f);
            EngineLoop.RunFor(1.5f);

            Assert.Equal(CloudVariables.UniqueID, GameAnalytics.CustomId);
            // Assert.Equal on arrays checks order too, so these design events must arrive in
            // exactly this sequence during the first 1.5 seconds.
            Assert.Equal(new[] { "inventory:itemunlocked:Tiger=1", "animal:unlocked:Tiger=", // the first animal
                "service:playgames:connected=1", "service:success:cloud=", "qualitySettings:High=", "settings:quality:High=" },
                Events("design"));
            Assert.Equal(new[] { "svcld1", "mnrch1" }, AdjustTokens()); // signed in to the cloud, menu reached

            // The second start reuses the saved state from the first run, so only the cloud
            // sign-in is tracked again.
            StartApp();
            EngineLoop.RunFor(1.5f);
            Assert.Equal(new[] { "svcld1", "mnrch1", "svcld1" }, AdjustTokens()); // the menu is reported once
        }

        [Fact]
        public void TrackedEventsAreNamedFromTheirPartsAndOnlyMappedOnesGoToAdjust()
        {
            CloudVariables.LevelReached = 1;
            _WildCity.QualityManager.CurrentQualityLevel = _WildCity.QualityManager.QualityLevel.Low;
            SaveAccounts("\"facebook\": {\"id\": \"me1\", \"name\": \"Me Player\"}");
            OpenMenu();
            // Clears both recorders after the menu opens, so the asserts below see only events
            // from the settings screen onward.
            GameAnalytics.ResetForTest();
            Adjust.ResetForTest();

            OpenSettings();
            Assert.True(EventSystem.Click("FacebookToggle")); // connected: 1000 coins
            EngineLoop.RunFor(2f);
            var design = Events("design");
            Assert.Contains("ui:open:settings=", design);
            Assert.Contains("service:success:facebook=", design);
            Assert.Contains("currency:coins:FBConnect:=1000", design);
            // The same 1000-coin reward also shows up as a resource event, in its own category.
            Assert.Equal(new[] { "Source:Coins:FBConnect:=1000" }, Events("resource"));
            Assert.Equal(new[] { "svfbk1" }, AdjustTokens());
        }
    }
}
