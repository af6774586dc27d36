/*
 * Each test saves a starting state, opens the menu and drives it through taps and engine frames,
 * then checks reward boxes through the inventory singleton, the cloud variables and the logged
 * analytics events. The tests cover box slots and their unlock timers, paying coins to open a box
 * early (with the shop covering any shortfall), the timed free box with an ad box offered during
 * its wait, the box earned by using powerups, free lives, and the rules that hand out tutorial and
 * distance boxes. SaveProgress's second argument is the saved coin count, as the coin totals below
 * show.
 */
using System;
using System.Linq;
using _WildCity.Data;
using _WildCity.Rewards;
using CloudOnce;
using Google2u;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // Reward boxes in the menu: the slots and their unlock, opening at once for coins, the free box, the powerup box,
    // free lives, and the rules that give and fill boxes.
    public class RewardBoxTests : MenuTest
    {
        static RewardBox Box(string type) { return RewardBoxFactory.CreateGenericRewardBox(type); }

        /// <summary>
        /// Reads the singleton's list on each call, so it still finds the current box after
        /// RewardBoxesInventory.Load() replaces the inventory.
        /// </summary>
        static RewardBox Slot(int i) { return RewardBoxesInventory.Instance.RewardBoxes[i]; }

        /// <summary>
        /// A popup button counts as shown only while its GameObject is active.
        /// </summary>
        bool PopupShows(string button) { return Get<Button>(Scene.RewardBoxPopup, button).gameObject.activeSelf; }

        // The unlock counts down from the tap; another box meanwhile waits for it (or opens now).
        [Fact]
        public void BoxesUnlockOneAtATimeInTheirTimeAndOpen()
        {
            SaveProgress(3, 10, 0, Box("Small"), Box("Normal"));
            OpenMenu();
            Assert.True(Tap(Scene.Slots[0]));
            Assert.True(PopupShows("_startUnlockButton"));
            // A Small box takes three hours to unlock; the later price checks use this figure.
            Assert.Equal("3h", Get<Text>(Scene.RewardBoxPopup, "_timeText").text);
            // Noted now so the countdown read below can be bounded by the time that has passed
            // since this tap.
            var tapped = DateTime.UtcNow;
            Assert.True(Tap("StartUnlock"));
            Assert.False(Scene.RewardBoxPopup.IsShown());
            // Reloading before checking shows that the unlock state was saved and did not only
            // live in memory.
            RewardBoxesInventory.Load();
            Assert.True(Slot(0).IsUnlocking);
            Assert.Equal(0, RewardBoxesInventory.Instance.SelectedBoxIndex);
            EngineLoop.Step();
            Assert.True(Get<GameObject>(Scene.Slots[0], "_countdownParent").activeSelf);
            // The slot's countdown reads like "2h 59m 58s"; the exact format fails on any other
            // layout.
            var left = TimeSpan.ParseExact(Get<Text>(Scene.Slots[0], "_countdownText").text, @"h\h\ mm\m\ ss\s", null);
            // The lower bound is three hours minus the test's elapsed time, with one more second
            // allowed for rounding to whole seconds.
            Assert.InRange(left, TimeSpan.FromHours(3) - (DateTime.UtcNow - tapped) - TimeSpan.FromSeconds(1), TimeSpan.FromHours(3));

            // While slot 0 unlocks, slot 1 cannot start its own unlock: its popup offers only
            // opening now, and the slot says it is waiting.
            Assert.True(Tap(Scene.Slots[1]));
            Assert.False(PopupShows("_startUnlockButton"));
            Assert.True(PopupShows("_openNowButton"));
            Assert.True(Get<Text>(Scene.Slots[1], "_waitForOtherBoxText").enabled);
            Assert.True(Tap(Get<Button>(Scene.RewardBoxPopup, "_closeButton")));

            // three hours later (the saved start of the unlock)
            Slot(0).BeganOpening = DateTime.UtcNow.AddHours(-3);
            // One frame lets the slots see the shifted start time: slot 0 offers to open and slot
            // 1 may start.
            EngineLoop.Step();
            Assert.True(Get<Text>(Scene.Slots[0], "_openBoxText").enabled);
            Assert.True(Get<Text>(Scene.Slots[1], "_startUnlockText").enabled);
            var box = Slot(0);
            // A fixed seed makes the box's random coins and powerups the same on every run.
            UnityEngine.Random.InitState(1);
            Assert.True(Tap(Scene.Slots[0]));
            OpenAllItems();
            Assert.Single(GameAnalyticsSDK.GameAnalytics.RecordedEvents, e => e.EventId == "box:open:Small" && e.Value.HasValue);
            // 10 saved coins plus the box's coins, which for a Small box lie between 100 and 200.
            Assert.Equal(10 + box.Coins, PlayerInventory.Coins);
            Assert.InRange(box.Coins, 100, 200);
            // The player starts with no powerups, so their summed amounts must equal the box's
            // powerup count: each powerup item adds one.
            Assert.Equal(box.Powerups.Count, PlayerInventory.AllPowerupTypes.Sum(p => PlayerInventory.GetPowerupInfo(p).Amount));
            Assert.True(Slot(0).IsEmptyBox);
            // Index -1 means that no box is unlocking, so the next unlock can begin.
            Assert.Equal(-1, RewardBoxesInventory.Instance.SelectedBoxIndex);
            Assert.True(Tap(Scene.Slots[1]));
            Assert.True(Tap("StartUnlock"));
            Assert.True(Slot(1).IsUnlocking);
        }

        [Fact]
        public void OpenNowCostsThreeCoinsAMinuteOrLeadsToTheShop()
        {
            // 540 coins is the exact price: a Small box's 180 minutes at three coins each, 180 × 3
            // = 540.
            SaveProgress(3, 540, 0, Box("Small"), Box("Small"));
            OpenMenu();
            Assert.True(Tap(Scene.Slots[0]));
            Assert.Equal("540", Get<Text>(Scene.RewardBoxPopup, "_openNowPriceText").text);
            UnityEngine.Random.InitState(1);
            Assert.True(Tap("OpenNow"));
            Assert.Equal(0, PlayerInventory.Coins);
            OpenAllItems();
            Assert.True(Slot(0).IsEmptyBox);

            // the other box, 90 minutes from unlocked, costs 270 (a coin less for each 20 seconds the test took): more
            // than the first box gave, the shop's coins pay the rest
            Tap(Scene.Slots[1]);
            Tap("StartUnlock");
            // Moving the start back 90 minutes leaves 90 of the 180; at 3 coins a minute that is
            // 270 coins.
            var began = DateTime.UtcNow.AddMinutes(-90);
            Slot(1).BeganOpening = began;
            Assert.True(Tap(Scene.Slots[1]));
            Assert.True(Tap("OpenNow"));
            // Minutes the test ran past the 90, which lower the price at 3 coins a minute.
            double late = (DateTime.UtcNow - began).TotalMinutes - 90;
            Assert.True(Scene.NoFunds.IsShown());
            // The missing coins plus the coins held must equal the price at the moment of the tap,
            // somewhere between 270 − 3 × late and 270.
            Assert.InRange(int.Parse(Get<Text>(Scene.NoFunds, "_missingCoinsText").text) + PlayerInventory.Coins, (int)(270 - 3 * late), 270);
            // While the player is short of coins the box stays closed.
            Assert.False(Slot(1).IsEmptyBox);
            // Once the coin pack's purchase completes, the box opens on the next frame and the
            // no-funds screen goes away.
            Assert.True(SIS.IAPManager.CompletePurchaseForTest("coinpack_small"));
            EngineLoop.Step();
            Assert.False(Scene.NoFunds.IsShown());
            Assert.True(Slot(1).IsEmptyBox);
            OpenAllItems();
        }

        [Fact]
        public void FreeBoxOpensEveryFiveHoursOrForAnAd()
        {
            SaveProgress(10, 0, 0);
            // Uses local time (DateTime.Now), unlike the box unlocks (UtcNow); a minute in the
            // past makes the free box ready.
            CloudVariables.FreeBoxAvailable = DateTime.Now.AddMinutes(-1);
            OpenMenu();
            // The free box is on the map page, and the second of frames lets the page come up.
            Assert.True(Tap("NavMap"));
            EngineLoop.RunFor(1f);
            Assert.True(Scene.FreeChestParent.activeSelf);
            Assert.True(Scene.FreeBox.FreeBoxAvailable);
            var tapped = DateTime.Now;
            UnityEngine.Random.InitState(1);
            Assert.True(Tap(Scene.FreeBox));
            Assert.Contains("[GameAnalytics] design box:open:Free = 1", Log);
            OpenAllItems();
            // Opening restarts the wait: the next free box is due five hours after the tap,
            // bounded by the tap time and the current time.
            Assert.InRange(CloudVariables.FreeBoxAvailable, tapped.AddHours(5), DateTime.Now.AddHours(5));
            Assert.False(Scene.FreeBox.FreeBoxAvailable);

            // during the wait an ad gives one of the ad boxes
            EngineLoop.RunFor(1.1f);
            tapped = DateTime.Now;
            // Tapping during the wait plays an ad instead, and one frame later an ad box is opened
            // and logged as FreeAd.
            Assert.True(Tap(Scene.FreeBox));
            EngineLoop.Step();
            Assert.Contains(Log, l => l.StartsWith("[GameAnalytics] design box:open:FreeAd"));
            OpenAllItems();
            // An ad box also moves the next free box to five hours after the tap.
            Assert.InRange(CloudVariables.FreeBoxAvailable, tapped.AddHours(5), DateTime.Now.AddHours(5));
        }

        [Fact]
        public void PowerupBoxNeedsPowerupsUsedThenWaits()
        {
            SaveProgress(10, 0, 0);
            CloudVariables.PowerupsUsed = 19;
            OpenMenu();
            Assert.True(Tap("NavMap"));
            EngineLoop.RunFor(1f);
            var button = Get<Button>(Scene.PowerupBox, "_button");
            Assert.False(button.interactable);
            // Shows the used count against the 65 needed, and the button stays disabled below 65.
            Assert.Equal("19/65", Get<Text>(Scene.PowerupBox, "_diamondCountText").text);

            CloudVariables.PowerupsUsed = 65;
            // After just over a second the box has picked up the new count of 65.
            EngineLoop.RunFor(1.1f);
            Assert.True(button.interactable);
            UnityEngine.Random.InitState(1);
            Assert.True(Tap(button));
            Assert.Contains("[GameAnalytics] design box:open:Diamond = 1", Log);
            // Opening the box resets the count to zero, which disables the button again.
            Assert.Equal(0, CloudVariables.PowerupsUsed);
            Assert.False(button.interactable);
            OpenAllItems();
        }

        [Fact]
        public void FreeLivesForAnAdEveryEightHours()
        {
            SaveProgress(3, 0, 1);
            OpenMenu();
            var button = Get<Button>(Scene.FreeLife, "_button");
            Assert.True(button.interactable);
            var tapped = DateTime.Now;
            Assert.True(Tap(Scene.FreeLife));
            EngineLoop.Step();
            // The ad raises the saved single life to three.
            Assert.Equal(3, PlayerInventory.Lifes);
            // The next free lives are due eight hours after the tap.
            Assert.InRange(CloudVariables.FreeLifesAvailable, tapped.AddHours(8), DateTime.Now.AddHours(8));
            EngineLoop.RunFor(3f);
            // The lives label in the menu shows the new count only a few seconds later.
            Assert.Equal("3", Scene.LivesText.text);
            Assert.False(button.interactable);
            // A tap on the disabled button does nothing and shows a tooltip instead.
            Assert.False(Tap(Scene.FreeLife));
            Assert.Equal(3, PlayerInventory.Lifes);
            Assert.True(Scene.Tooltip.IsShown());
        }

        [Fact]
        public void BoxesAreGivenByTutorialLevelThenByDistance()
        {
            SaveProgress(-1);
            OpenMenu();
            // tutorial boxes come at the end of their level, unlocked, and no other box meanwhile
            Assert.Null(PerDistanceBoxes.CheckRewardBox(0, 500, false));
            Assert.Equal(GSBoxConfig.rowIds.Tutorial, PerDistanceBoxes.CheckRewardBox(0, 30, true));
            Assert.True(Slot(0).IsUnlocked);
            // No distance is counted toward the next box while tutorial boxes remain to be given.
            Assert.Equal(int.MaxValue, PerDistanceBoxes.DistanceToNextBox());
            // Tutorial levels 0 to 3 give one box each, which fills the four slots and moves
            // TutorialBoxIndex to 4.
            for (int level = 1; level <= 3; level++) PerDistanceBoxes.CheckRewardBox(level, 30, true);
            Assert.True(RewardBoxesInventory.Instance.IsFull);
            Assert.Equal(4, CloudVariables.TutorialBoxIndex);

            // then the distance rows (GSDistanceConfig: Box0 a Small box after 60, with its own unlock time), not while full
            SaveBoxes();
            CloudVariables.DistanceSinceLastRewardBox = 0;
            // 50 is below the first distance row's 60, so no box is given yet.
            Assert.Null(PerDistanceBoxes.CheckRewardBox(4, 50, false));
            // 60 − 50 = 10 left to go.
            Assert.Equal(10, PerDistanceBoxes.DistanceToNextBox());
            // 50 + 20 = 70 passes 60, which gives the Small box from that row.
            Assert.Equal(GSBoxConfig.rowIds.Small, PerDistanceBoxes.CheckRewardBox(4, 20, false));
            // The box takes the row's open time instead of the generic Small box's three hours.
            Assert.Equal(300f, Slot(0).TotalOpenTime);
            // The index moves on to the next distance row.
            Assert.Equal(1, CloudVariables.RewardBoxIndex);
            SaveBoxes(Box("Small"), Box("Small"), Box("Small"), Box("Small"));
            // With all slots full no box is given, and the 500 is not added to the distance.
            Assert.Null(PerDistanceBoxes.CheckRewardBox(4, 500, false));
            Assert.Equal(0, CloudVariables.DistanceSinceLastRewardBox);
        }

        // RewardBoxFactory: the items of a box are chosen among the player's animals and powerups; an animal and a
        // powerup of the same number (Tiger and Dash) are two items.
        [Fact]
        public void BoxItemsTellAnimalsFromPowerups()
        {
            var items = new Items();
            foreach (var a in PlayerInventory.AllAnimalTypes) items.Animals[a] = new PlayerInventory.AnimalLevelInfo(a) { Level = a == AnimalType.Tiger ? 1 : 10 };
            foreach (var p in PlayerInventory.AllPowerupTypes) items.Powerups[p] = new PlayerInventory.ItemLevelInfo { Level = p == PowerupType.Dash ? 1 : 5 };
            // The inventory is saved as base64-encoded JSON of Items; PlayerInventory.Load() then
            // reads it back.
            CloudVariables.ItemsInventory = CloudOnce.Internal.Utils.CloudOnceUtils.ToBase64String(JsonUtility.ToJson(items));
            CloudVariables.LevelReached = 3;
            PlayerInventory.Load();
            // Across twenty seeds each box holds exactly three items, and always includes the
            // Tiger and Dash, the only two at level 1.
            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.InitState(seed);
                var box = Box("Small");
                box.CheckGenerateBoxContent();
                Assert.Contains(AnimalType.Tiger, box.Animals);
                Assert.Contains(PowerupType.Dash, box.Powerups);
                Assert.Equal(3, box.Animals.Count + box.Powerups.Count);
            }
        }

        // A new animal from a box is reported as unlocked (the inventory lists every animal from the start, at level 0).
        [Fact]
        public void NewItemsFromABoxCountAsUnlocked()
        {
            SaveProgress(3);
            PlayerInventory.Load();
            // The second Panda raises the amount to 2, but only the first one logs an unlock
            // event.
            PlayerInventory.AddAnimal(AnimalType.Panda);
            PlayerInventory.AddAnimal(AnimalType.Panda);
            PlayerInventory.AddPowerup(PowerupType.Shield);
            Assert.Single(Log, "[GameAnalytics] design inventory:itemunlocked:Panda = 1");
            Assert.Single(Log, "[GameAnalytics] design inventory:itemunlocked:Shield = 1");
            Assert.Equal(2, PlayerInventory.GetAnimalInfo(AnimalType.Panda).Amount);
        }
    }
}
