using System.Linq;
using _WildCity.Data;
using CloudOnce;
using com.adjust.sdk;
using GameAnalyticsSDK;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class AnalyticsTests : GameTest
    {
        static string[] Events(string category)
        {
            return GameAnalytics.RecordedEvents.Where(e => e.Category == category).Select(e => e.EventId + "=" + e.Value).ToArray();
        }

        static string[] AdjustTokens()
        {
            return Adjust.TrackedEvents.Select(e => e.eventToken).ToArray();
        }

        [Fact]
        public void TheAppStartIsReportedToGameAnalyticsAndAdjust()
        {
            Social.SignInForTest("g-1", "Player One");
            CloudVariables.LevelReached = 0;
            StartApp(() => 1 / 60f);
            EngineLoop.RunFor(1.5f);

            Assert.Equal(CloudVariables.UniqueID, GameAnalytics.CustomId);
            Assert.Equal(new[] { "inventory:itemunlocked:Tiger=1", "animal:unlocked:Tiger=", // the first animal
                "service:playgames:connected=1", "service:success:cloud=", "qualitySettings:High=", "settings:quality:High=" },
                Events("design"));
            Assert.Equal(new[] { "svcld1", "mnrch1" }, AdjustTokens()); // signed in to the cloud, menu reached

            StartApp();
            EngineLoop.RunFor(1.5f);
            Assert.Equal(new[] { "svcld1", "mnrch1", "svcld1" }, AdjustTokens()); // the menu is reported once
        }

        [Fact]
        public void TrackedEventsAreNamedFromTheirPartsAndOnlyMappedOnesGoToAdjust()
        {
            CloudVariables.LevelReached = 1;
            _WildCity.QualityManager.CurrentQualityLevel = _WildCity.QualityManager.QualityLevel.Low;
            StartApp();
            GameAnalytics.ResetForTest();
            Adjust.ResetForTest();

            PlayerInventory.AddCoins(250, "Shop", "coinpack_small");
            PlayerInventory.AddCoins(0, "Shop", "coinpack_small");
            PlayerInventory.AddAnimal(AnimalType.Panda, 2);
            var design = Events("design");
            Assert.Equal(new[] { "currency:coins:Shop:coinpack_small=250" }, design.Where(e => e.StartsWith("currency")));
            Assert.Contains("animal:Panda=2", design);
            Assert.Equal(new[] { "Source:Coins:Shop:coinpack_small=250" }, Events("resource"));
            Assert.Empty(AdjustTokens());
        }
    }
}
