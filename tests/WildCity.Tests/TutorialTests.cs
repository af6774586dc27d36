/*
 * Tests that set up saved progress and a set of done tutorials before OpenMenu, then tap through
 * the menu as a player would. After each tap they check three things: where the tutorial hand
 * points (its parent), which single object the menu's input still accepts, and the popup text. At
 * the end they decode the saved tutorial list to confirm each tutorial was recorded as done. The
 * saved data has to be written before OpenMenu, because the menu reads it when it loads.
 */
using System;
using System.Linq;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Rewards;
using CloudOnce;
using CloudOnce.Internal.Utils;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;
using TutorialType = TutorialManager.TutorialType;

namespace WildCity.Tests
{
    // The menu's tutorials: popups, the hand pointing at the next button with the rest of the menu locked, the menu's
    // parts unlocked level by level, and what is done saved with the game.
    public class TutorialTests : MenuTest
    {
        /// <summary>
        /// The hand's parent transform is the object it points at; the tests compare against that
        /// parent.
        /// </summary>
        RectTransform Hand { get { return Get<RectTransform>(Scene.Tutorial, "_hand"); } }

        /// <summary>
        /// While a tutorial leads, the menu only accepts taps on this object; once the lead ends it
        /// is null.
        /// </summary>
        GameObject Locked { get { return Scene.Input.ForceOnlyInteractWithThisObject; } }

        string PopupText { get { return Get<Text>(Scene.PopupWindow, "_popupText").text; } }

        /// <summary>
        /// The localized text for a key, in English, which ForgetGameState sets for every test.
        /// </summary>
        static string Text(string key) { return LanguageManager.Instance.GetTextValue(key); }

        // In the saved game: {"TutorialsDone":[1,2,...],...}
        static bool Saved(TutorialType type)
        {
            // Decodes the base64 that SaveTutorials wrote, back to its JSON text.
            var json = CloudOnceUtils.FromBase64StringToString(CloudVariables.TutorialsDone);
            int start = json.IndexOf('[') + 1;
            // Takes the text between the first '[' and the first ']', splits it on commas and
            // looks for the type's number as text. Example: for [1,4,7] and type 4, the pieces
            // "1","4","7" hold "4", so the result is true. An empty list gives one empty piece,
            // which matches no type.
            return json.Substring(start, json.IndexOf(']') - start).Split(',').Contains(((int)type).ToString());
        }

        [Fact]
        public void LockedBoxTutorialLeadsTheHandFromTheBoxToItsUnlock()
        {
            // Level 1 reached, no coins, one life and a Small box in slot 0; with no coins, Open
            // now can only lead to the coins popup.
            SaveProgress(1, 0, 1, RewardBoxFactory.CreateGenericRewardBox("Small"));
            SaveTutorials(t => t != TutorialType.LockedBoxUnlock);
            OpenMenu();
            // The intro popup comes first, and the hand only appears once it is closed.
            Assert.Equal(Text("Tutorial.LockedBoxIntro"), PopupText);
            Assert.False(Scene.Tutorial.IsHandActive());
            Assert.True(Tap("Ok"));
            EngineLoop.RunFor(0.5f);
            Assert.True(Scene.Tutorial.IsHandActive());
            Assert.Same(Scene.Slots[0].transform, Hand.parent);
            Assert.Same(Scene.Slots[0].gameObject, Locked);
            // Taps outside the locked slot are refused, so Tap returns false.
            Assert.False(Tap("NavShop"));
            Assert.False(Tap(Scene.Slots[1]));

            // open now, tapped before the hand moves on, asks for coins: that popup, in front of the locked button,
            // still takes its tap
            Assert.True(Tap(Scene.Slots[0]));
            Assert.True(Scene.RewardBoxPopup.IsShown());
            Assert.True(Tap("OpenNow"));
            EngineLoop.RunFor(0.5f);
            // After Open now the hand has moved to the unlock button, and the input lock has moved
            // with it.
            Assert.Equal("StartUnlock", Hand.parent.name);
            Assert.Same(Hand.parent.gameObject, Locked);
            // The coins popup's close button is not the locked object, yet it still takes the tap.
            Assert.True(Tap(Get<Button>(Scene.NoFunds, "_closeButton")));
            Assert.False(Scene.NoFunds.IsShown());
            Assert.Same(Hand.parent.gameObject, Locked);
            // The box popup's own close button is refused while the lock holds.
            Assert.False(Tap(Get<Button>(Scene.RewardBoxPopup, "_closeButton")));
            Assert.True(Tap("StartUnlock"));
            EngineLoop.RunFor(0.5f);
            Assert.False(Scene.Tutorial.IsHandActive());
            Assert.Null(Locked);
            // Starting the unlock ends the lead: the hand goes away, the lock is cleared and the
            // tutorial is saved as done.
            Assert.True(RewardBoxesInventory.Instance.RewardBoxes[0].IsUnlocking);
            Assert.True(Saved(TutorialType.LockedBoxUnlock));

            // the box unlocked and opened, a run brings the next locked box: the tutorial is done and stays away
            RewardBoxesInventory.Instance.RewardBoxes[0].BeganOpening = DateTime.UtcNow.AddHours(-3);
            EngineLoop.Step();
            Assert.True(Tap(Scene.Slots[0]));
            OpenAllItems();
            RewardBoxesInventory.Instance.AddBoxToInventory(RewardBoxFactory.CreateGenericRewardBox("Small"));
            BackFromRun();
            // Reloading the menu with a new locked box shows neither the popup nor the hand,
            // because the tutorial is saved as done.
            Assert.False(Scene.PopupWindow.IsShown());
            Assert.False(Scene.Tutorial.IsHandActive());
        }

        [Fact]
        public void MenuPartsComeWithTheLevelsReached()
        {
            // Level 1 reached, with only the four unlock tutorials still undone; none of the gated
            // parts is shown yet.
            SaveProgress(1);
            SaveTutorials(t => t != TutorialType.SlotmachineUnlock && t != TutorialType.FreeBoxesUnlock
                               && t != TutorialType.DiamondChestUnlocked && t != TutorialType.FBBenefits);
            OpenMenu();
            GameObject Slotmachine() { return Get<GameObject>(Scene.Tutorial, "_slotmachineButton"); }
            bool ShopBoxes() { return Get<CanvasGroup>(Scene.Tutorial, "_shopBoxesGroup").interactable; }
            Assert.False(Slotmachine().activeSelf || Scene.FreeChestParent.activeSelf || Scene.DiamondChestParent.activeSelf || ShopBoxes());

            // level 3 reached: the slot machine
            CloudVariables.LevelReached = 2;
            // Reloading the menu makes it check the reached level again and unlock what that level
            // brings.
            BackFromRun();
            Assert.True(Slotmachine().activeSelf);
            Assert.False(Scene.FreeChestParent.activeSelf || Scene.DiamondChestParent.activeSelf || ShopBoxes());

            // level 5: the Facebook benefits (not logged in)
            CloudVariables.LevelReached = 4;
            BackFromRun();
            Assert.True(Get<GameObject>(Scene.Facebook, "_facebookBenefitsPanel").activeSelf);
            Assert.True(Saved(TutorialType.FBBenefits));

            // level 9 reached (the shop's boxes from level 6, the free box from 9), level 7 played (the powerup box)
            CloudVariables.LevelReached = 8;
            MapManager.LastPlayedLevel = 6;
            BackFromRun();
            Assert.True(Scene.FreeChestParent.activeSelf && Scene.DiamondChestParent.activeSelf && ShopBoxes());
            Assert.True(Saved(TutorialType.SlotmachineUnlock) && Saved(TutorialType.FreeBoxesUnlock) && Saved(TutorialType.DiamondChestUnlocked));
        }

        // With the cards and coins for a first level-up, the hand leads from the collection button to the first animal
        // (the tiger) and its level-up, then to the run; back from it, the same for the powerup, scrolled to above the
        // navigation bar.
        [Fact]
        public void LevelUpTutorialsLeadToTheFirstLevelUps()
        {
            // 1500 coins and, after Load, five tiger cards: enough for one animal level-up.
            SaveProgress(5, 1500);
            SaveTutorials(t => t != TutorialType.AnimalLevelup && t != TutorialType.PowerupLevelup && t != TutorialType.SlotmachineUnlock);
            PlayerInventory.Load();
            PlayerInventory.AddAnimal(AnimalType.Tiger, 5);
            OpenMenu();
            Assert.True(Tap("NavCollection"));
            EngineLoop.RunFor(0.5f);
            Assert.True(Tap(Scene.AnimalButtons.Find("AnimalTiger")));
            EngineLoop.RunFor(0.5f);
            Assert.True(Tap("LevelUp"));
            // The level-up is applied at once, taking the tiger from level 1 to 2, and the
            // tutorial is recorded in the same tap.
            Assert.Equal(2, PlayerInventory.GetAnimalInfo(AnimalType.Tiger).Level);
            Assert.True(Saved(TutorialType.AnimalLevelup));
            EngineLoop.RunFor(0.5f);
            Assert.True(Tap("Run"));
            EngineLoop.RunFor(0.5f);
            // After the level-up the lead moves on to the start button, which is now the only
            // tappable object.
            Assert.Same(Scene.StartButton.gameObject, Locked);

            PlayerInventory.AddPowerup(PowerupType.Shield, 10);
            BackFromRun();
            Assert.True(Tap("NavCollection"));
            EngineLoop.RunFor(0.5f);
            // Exactly one powerup display must offer a level-up, otherwise Single throws.
            Assert.True(Tap(Scene.Tabs[1].GetComponentsInChildren<PowerupInfoDisplay>().Single(d => d.LevelUpAvailable)));
            EngineLoop.RunFor(0.5f);
            Assert.True(Tap("LevelUp"));
            Assert.Equal(2, PlayerInventory.GetPowerupInfo(PowerupType.Shield).Level);
            Assert.True(Saved(TutorialType.PowerupLevelup));
        }

        // Both level-ups at once: the hand leads to the animal's first, and the powerup's waits for the next check.
        [Fact]
        public void AnimalAndPowerupLevelUpsAreLedOneAfterTheOther()
        {
            // Coins and cards for both level-ups are saved, so both tutorials are due at the same
            // time.
            SaveProgress(5, 2500);
            SaveTutorials(t => t != TutorialType.AnimalLevelup && t != TutorialType.PowerupLevelup);
            PlayerInventory.Load();
            PlayerInventory.AddAnimal(AnimalType.Tiger, 5);
            PlayerInventory.AddPowerup(PowerupType.Shield, 10);
            OpenMenu();
            Assert.True(Tap("NavCollection"));
            EngineLoop.RunFor(0.5f);
            // The hand points at the tiger's button first, not at a powerup.
            Assert.Same(Scene.AnimalButtons.Find("AnimalTiger"), Hand.parent);
        }

        [Fact]
        public void ShopCollectionLeaderboardAndSlotMachineAreExplainedOnFirstOpen()
        {
            // Level 3 reached, with the four first-open explanations still undone.
            SaveProgress(3);
            SaveTutorials(t => t != TutorialType.ShopFirstOpen && t != TutorialType.CollectionFirstOpen && t != TutorialType.LeaderboardFirstOpen
                && t != TutorialType.SlotmachineFirstOpen);
            OpenMenu();
            foreach (var tab in new[] { "Shop", "Collection", "Leaderboard" })
            {
                Assert.True(Tap("Nav" + tab));
                EngineLoop.RunFor(1f);
                Assert.True(Scene.PopupWindow.IsShown());
                Assert.Equal(Text("Tutorial." + tab + "Intro"), PopupText);
                // While a tab's intro popup is up, the navigation bar is refused.
                Assert.False(Tap("NavRun"));
                Assert.True(Tap("Ok"));
            }
            Assert.True(Tap("NavRun"));
            EngineLoop.RunFor(1f);
            Assert.True(Tap("SlotmachineButton"));
            EngineLoop.RunFor(1f);
            Assert.Equal(Text("Tutorial.SlotmachineIntro"), PopupText);
            // Spin is refused until the slot machine's intro is closed.
            Assert.False(Tap("Spin"));
            Assert.True(Tap("Ok"));
            Assert.True(Tap("SlotBack"));
            EngineLoop.RunFor(1f);
            Assert.True(Tap("NavShop"));
            EngineLoop.RunFor(1f);
            // Opening the shop again shows no popup, since its first open is already saved.
            Assert.False(Scene.PopupWindow.IsShown());
            Assert.True(new[] { TutorialType.ShopFirstOpen, TutorialType.CollectionFirstOpen, TutorialType.LeaderboardFirstOpen,
                TutorialType.SlotmachineFirstOpen }.All(Saved));
        }
    }
}
