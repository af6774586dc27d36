/*
 * Drives the menu's collection and run tabs through taps and simulated engine steps, then checks
 * the player inventory, the animal and powerup popups, and the model on the run tab. The small
 * helpers read popup fields by name, find an animal's button and make an animal sleep. Each test
 * saves progress and opens the menu before it changes the inventory. Sleep writes straight into
 * the inventory entry for an animal. Whether a run starts is read from StartedLevel after one more
 * engine step.
 */
using System;
using System.Linq;
using _WildCity.Data;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;
using static MainMenuController;

namespace WildCity.Tests
{
    // The collection tab (animals and powerups, their level-ups, the animal for the run), the animal on the run tab and
    // the sleeping animal.
    public class CollectionTests : MenuTest
    {
        /// <summary>
        /// Returns the inventory's entry for the animal. Tests read level, cards and stamina from
        /// it and also assign through it, as Sleep and the max-level case do.
        /// </summary>
        static PlayerInventory.AnimalLevelInfo Animal(AnimalType type) { return PlayerInventory.GetAnimalInfo(type); }

        /// <summary>
        /// Reads the Text held in the named private field of the animal info popup, for example
        /// "_cardsText" or "_levelUpCostText".
        /// </summary>
        string PopupText(string field) { return Get<Text>(Scene.AnimalInfo, field).text; }

        /// <summary>
        /// Uses activeSelf, so this tests only the object's own flag. A child can count as shown
        /// here while a parent is inactive.
        /// </summary>
        bool Shown(object popup, string field) { return Get<Component>(popup, field).gameObject.activeSelf; }

        /// <summary>
        /// The button child is named "Animal" plus the enum name, for example "AnimalPanda". Find
        /// returns null when no such child exists, and callers then fail on it.
        /// </summary>
        Transform AnimalButton(AnimalType type) { return Scene.AnimalButtons.Find("Animal" + type); }

        /// <summary>
        /// Tap returns false when the navigation button is not found or not tappable. The engine
        /// then runs one second before the tab is inspected.
        /// </summary>
        void OpenCollection()
        {
            Assert.True(Tap("NavCollection"));
            EngineLoop.RunFor(1f);
        }

        // A level-up wakes the sleeping animal with the new level's stamina; only the chosen animal sleeps, another runs.
        [Fact]
        public void AnimalIsLevelledUpAndChosenForTheRun()
        {
            // The second argument supplies the coins. The 500 level-up cost below leaves the 100
            // asserted after it.
            SaveProgress(5, 600);
            OpenMenu();
            PlayerInventory.AddAnimal(AnimalType.Panda, 5);
            // Both animals are put to sleep. Only Panda is levelled up and woken, so the later
            // start, with Panda chosen, must not show the sleeping popup even though Tiger still
            // sleeps.
            Sleep(AnimalType.Panda);
            Sleep(AnimalType.Tiger);
            OpenCollection();
            Assert.True(AnimalButton(AnimalType.Panda).Find("levelUpAvailable").gameObject.activeSelf);
            Assert.True(Tap(AnimalButton(AnimalType.Panda)));
            Assert.True(Scene.AnimalInfo.IsShown());
            // Five cards added against the five needed give "5/5", which makes the level-up button
            // available.
            Assert.Equal("5/5", PopupText("_cardsText"));
            Assert.Equal("500", PopupText("_levelUpCostText"));

            // The level-up spends all five cards (0 left) and 500 of the 600 coins. It clears the
            // cooldown and sets stamina to level 2's 310.
            Assert.True(Tap("LevelUp"));
            Assert.Equal(2, Animal(AnimalType.Panda).Level);
            Assert.Equal(0, Animal(AnimalType.Panda).Amount);
            Assert.Equal(100, PlayerInventory.Coins);
            Assert.True(Animal(AnimalType.Panda).StaminaCooldownFinishTime <= DateTime.Now);
            Assert.Equal(310, Animal(AnimalType.Panda).Stamina);
            Assert.Equal("Level 2", PopupText("_levelText"));
            Assert.Equal("Level 2", AnimalButton(AnimalType.Panda).Find("levelText").GetComponent<Text>().text);
            // With 0 cards after the level-up, the button is hidden again.
            Assert.False(Shown(Scene.AnimalInfo, "_levelUpButton"));

            // Run closes the popup, switches to the run tab and stores the choice both in the
            // inventory and, as an int, in the cloud variable.
            Assert.True(Tap("Run"));
            Assert.False(Scene.AnimalInfo.IsShown());
            Assert.Equal(MENU_TAB_RUN, Scene.MainMenu.CurrentTabIndex);
            Assert.Equal(AnimalType.Panda, PlayerInventory.SelectedAnimalType);
            Assert.Equal((int)AnimalType.Panda, CloudOnce.CloudVariables.SelectedPlayerAnimal);
            // The menu model is only swapped after a step. Single also proves that the old model
            // is gone, and the name check uses StartsWith because an instantiated clone carries a
            // suffix.
            EngineLoop.Step();
            var model = Assert.Single(PlayerAnimalMenuModelLoader.Instance.transform.Cast<Transform>());
            Assert.StartsWith("Panda", model.name);
            EngineLoop.RunFor(1f);
            Assert.True(Tap(Scene.StartButton));
            Assert.False(Scene.SleepingPopup.IsShown());
            EngineLoop.Step();
            Assert.NotNull(StartedLevel);
        }

        // PlayerInventory.DoAnimalLevelUp and the popup: cards first (the button is there only with enough of them),
        // then coins, which the no-funds popup in front of it asks for in the shop and, once a coin pack is bought there,
        // levels up; a locked animal cannot run, one at the top level has no more level-ups.
        [Fact]
        public void AnimalLevelUpNeedsCardsThenCoins()
        {
            SaveProgress(5, 400);
            OpenMenu();
            PlayerInventory.AddAnimal(AnimalType.Panda, 4);
            OpenCollection();
            // Four of five cards: no level-up mark on the button and no level-up button in the
            // popup. The bar shows 4/5 = 0.8, compared to three decimals.
            Assert.False(AnimalButton(AnimalType.Panda).Find("levelUpAvailable").gameObject.activeSelf);
            Assert.True(Tap(AnimalButton(AnimalType.Panda)));
            Assert.Equal("4/5", PopupText("_cardsText"));
            Assert.Equal(0.8f, Get<Image>(Scene.AnimalInfo, "_cardsBar").fillAmount, 3);
            Assert.False(Shown(Scene.AnimalInfo, "_levelUpButton"));

            // The fifth card lights the mark on the collection button while the popup is open; the
            // popup is then closed and opened again from the button.
            PlayerInventory.AddAnimal(AnimalType.Panda);
            Assert.True(AnimalButton(AnimalType.Panda).Find("levelUpAvailable").gameObject.activeSelf);
            Scene.AnimalInfo.Hide();
            Assert.True(Tap(AnimalButton(AnimalType.Panda)));
            // 400 coins against a 500 cost opens the no-funds popup with 100 missing.
            Assert.True(Tap("LevelUp"));
            Assert.True(Scene.NoFunds.IsShown());
            Assert.Equal("100", Get<Text>(Scene.NoFunds, "_missingCoinsText").text);
            Assert.True(Tap("ToShop"));
            Assert.Equal(1, Animal(AnimalType.Panda).Level);
            // 50 coins bring the total to 450, still short of 500, so the pending level-up does
            // not happen yet.
            PlayerInventory.AddCoins(50, "Test");
            Assert.Equal(1, Animal(AnimalType.Panda).Level);
            // Completing the pack purchase closes the no-funds popup and performs the level-up.
            // The numbers fit a pack of 8000 coins: 450 + 8000 − 500 = 7950.
            Assert.True(SIS.IAPManager.CompletePurchaseForTest("coinpack_small"));
            Assert.False(Scene.NoFunds.IsShown());
            Assert.Equal(2, Animal(AnimalType.Panda).Level);
            Assert.Equal(7950, PlayerInventory.Coins);
            Assert.Equal("Level 2", PopupText("_levelText"));

            Scene.AnimalInfo.Hide();
            OpenCollection();
            // Penguin is not owned: its button has no level text, Run is refused and Tiger stays
            // selected.
            Assert.True(Tap(AnimalButton(AnimalType.Penguin)));
            Assert.Equal("", AnimalButton(AnimalType.Penguin).Find("levelText").GetComponent<Text>().text);
            Assert.False(Tap("Run"));
            Assert.Equal(AnimalType.Tiger, PlayerInventory.SelectedAnimalType);

            Scene.AnimalInfo.Hide();
            // Tiger at the top level with 300 cards shows a bare count, without "/needed", and no
            // level-up button. Panda at level 2 with 0 cards cannot level up either, so nothing
            // counts toward the level-up total.
            Animal(AnimalType.Tiger).Level = PlayerInventory.AnimalsMaxLevel;
            Animal(AnimalType.Tiger).Amount = 300;
            Assert.True(Tap(AnimalButton(AnimalType.Tiger)));
            Assert.Equal("300", PopupText("_cardsText"));
            Assert.False(Shown(Scene.AnimalInfo, "_levelUpButton"));
            Assert.Equal(0, PlayerInventory.GetLevelupsAvailable());
        }

        // The powerup lists (unlocked by level, locked with the level they come at), the level-up through the
        // PowerupInfoPopup for cards and coins, and the badge on the collection button counting the possible level-ups.
        [Fact]
        public void PowerupsAreListedAndLevelledUpForCardsAndCoins()
        {
            SaveProgress(5, 1000);
            PlayerInventory.Load();
            PlayerInventory.AddPowerup(PowerupType.Shield, 10);
            OpenMenu();
            OpenCollection();
            // Local function that keeps the displays under the collection tab whose parent object
            // is named after the list, "Unlocked" or "Locked".
            PowerupInfoDisplay[] Listed(string list)
            {
                return Scene.Tabs[1].transform.GetComponentsInChildren<PowerupInfoDisplay>().Where(d => d.transform.parent.name == list).ToArray();
            }
            // Only the shield, given 10 cards, is unlocked; its 10 of 10 cards make a level-up
            // available.
            var shield = Assert.Single(Listed("Unlocked"));
            Assert.Equal("Level 1", Get<Text>(shield, "_levelText").text);
            Assert.Equal("10/10", Get<Text>(shield, "_levelUpCardAmount").text);
            Assert.True(shield.LevelUpAvailable);
            var locked = Listed("Locked");
            Assert.Equal(PlayerInventory.AllPowerupTypes.Count - 1, locked.Length);
            // int.Parse throws if an unlock label is anything but a plain number. The next check
            // needs the labels in ascending order.
            var unlocksAt = locked.Select(d => int.Parse(Get<Text>(d, "_unlockText").text)).ToList();
            Assert.Equal(unlocksAt.OrderBy(l => l), unlocksAt);
            // Only the entries whose unlock level is above 6 show the locked background; the count
            // of those must match the count of labels above 6.
            Assert.Equal(unlocksAt.Count(l => l > 6), locked.Count(d => Get<GameObject>(d, "_lockedBackground").activeSelf));

            Assert.True(Tap(shield));
            var popup = PowerupInfoPopup.Instance;
            Assert.True(popup.IsShown());
            // The cost is shown with a group separator. The 1000 coins pay it exactly, leaving 0,
            // and level 2 then needs 25 cards.
            Assert.Equal("1,000", Get<Text>(popup, "_levelUpCostText").text);
            Assert.True(Tap("LevelUp"));
            Assert.Equal(2, PlayerInventory.GetPowerupInfo(PowerupType.Shield).Level);
            Assert.Equal(0, PlayerInventory.Coins);
            Assert.Equal("0/25", Get<Text>(popup, "_cardsText").text);
            // The shield display is looked up again after the level-up, not taken from the earlier
            // reference.
            shield = Assert.Single(Listed("Unlocked"));
            Assert.Equal("Level 2", Get<Text>(shield, "_levelText").text);

            // the next level: the cards come (the badge counts it), the coins are missing
            var badge = Scene.TabButtons[1].transform.Find("LevelUpBadge");
            // Twenty-five cards meet the level-3 need, so the badge appears with a count of 1.
            PlayerInventory.AddPowerup(PowerupType.Shield, 25);
            Assert.True(badge.gameObject.activeSelf);
            Assert.Equal("1", badge.GetComponentInChildren<Text>().text);
            popup.Hide();
            Assert.True(Tap(shield));
            Assert.True(Tap("LevelUp"));
            Assert.True(Scene.NoFunds.IsShown());
            // With 0 coins, the whole 5,000 cost is reported missing.
            Assert.Equal("5,000", Get<Text>(Scene.NoFunds, "_missingCoinsText").text);
            // The completed pack purchase performs the pending level-up. That uses the only
            // possible level-up, so the badge hides.
            Assert.True(SIS.IAPManager.CompletePurchaseForTest("coinpack_small"));
            Assert.Equal(3, PlayerInventory.GetPowerupInfo(PowerupType.Shield).Level);
            Assert.False(badge.gameObject.activeSelf);
        }

        // The animal on the run tab turns with a swipe over it and back when let go; a tap makes it jump.
        [Fact]
        public void RunTabAnimalTurnsWithASwipeAndJumpsOnATap()
        {
            SaveProgress(3);
            OpenMenu();
            var turned = PlayerAnimalMenuModelLoader.Instance.transform;
            var model = Assert.Single(turned.Cast<Transform>());
            // The touch point lies over the animal model, so the drag turns the model and does not
            // switch tabs, as the tab check below confirms.
            var at = new Vector2(540, 1310);
            Input.AddTouch(1, at, TouchPhase.Began);
            EngineLoop.Step();
            for (int i = 1; i <= 3; i++)
            {
                // Each step moves the touch 20 pixels further left: 20, 40, then 60 pixels from
                // the start. That leaves the turn at 30 degrees, compared to one decimal.
                Input.AddTouch(1, at - new Vector2(20 * i, 0), TouchPhase.Moved);
                EngineLoop.Step();
            }
            Assert.Equal(30f, turned.localEulerAngles.y, 1);
            // Lifting after a drag must not trigger the jump; only a touch that begins and ends on
            // the same point does, as below.
            Input.AddTouch(1, at - new Vector2(60, 0), TouchPhase.Ended);
            EngineLoop.Step();
            Assert.False(model.GetComponent<Animator>().IsTriggerSet("Jump"));
            // Two seconds of engine time bring the rotation back to identity.
            EngineLoop.RunFor(2f);
            Assert.True(turned.localRotation == Quaternion.identity);
            Assert.Equal(MENU_TAB_RUN, Scene.MainMenu.CurrentTabIndex);

            Input.AddTouch(1, at, TouchPhase.Began);
            EngineLoop.Step();
            Input.AddTouch(1, at, TouchPhase.Ended);
            EngineLoop.Step();
            Assert.True(model.GetComponent<Animator>().IsTriggerSet("Jump"));
        }

        // --- the sleeping animal ---

        [Fact]
        public void SleepingAnimalWakesForAnAd()
        {
            SaveProgress(5);
            OpenMenu();
            // The countdown object and the powerup button are both taken from the stats panel.
            // Sleeping shows the first and hides the second once the display updates after a
            // second.
            var countdown = Get<GameObject>(Scene.AnimalStats, "_countdown");
            var powerups = Get<Button>(Scene.AnimalStats, "_powerupParent");
            Assert.Equal(Animal(AnimalType.Tiger).PowerupAmount.ToString(), Get<Text>(Scene.AnimalStats, "_powerupAmount").text);
            Sleep(AnimalType.Tiger);
            EngineLoop.RunFor(1.1f);
            Assert.True(countdown.activeSelf);
            Assert.False(powerups.gameObject.activeSelf);

            Assert.True(Tap(Scene.StartButton));
            Assert.True(Scene.SleepingPopup.IsShown());
            // while the ad plays, the menu takes no touches
            Assert.True(UnityEngine.EventSystems.EventSystem.Click(GameObject.Find("FreeRefresh")));
            Assert.False(Scene.Input.gameObject.activeSelf);
            EngineLoop.Step();
            Assert.True(Scene.Input.gameObject.activeSelf);
            Assert.False(Scene.SleepingPopup.IsShown());
            // The ad wakes the tiger with 75 stamina, so the next start is not stopped by the
            // sleeping popup.
            Assert.Equal(75, Animal(AnimalType.Tiger).Stamina);
            EngineLoop.RunFor(1.1f);
            Assert.False(countdown.activeSelf);
            Assert.True(powerups.gameObject.activeSelf);
            Assert.True(Tap(Scene.StartButton));
            EngineLoop.Step();
            Assert.NotNull(StartedLevel);
        }

        /// <summary>
        /// Zero stamina together with a cooldown five minutes ahead puts the animal to sleep. The
        /// level-up test expects a level-up to undo both.
        /// </summary>
        static void Sleep(AnimalType type)
        {
            Animal(type).Stamina = 0;
            Animal(type).StaminaCooldownFinishTime = DateTime.Now.AddMinutes(5);
        }
    }
}
