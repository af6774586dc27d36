/*
 * Plays the menu scene through simulated taps, touches, key presses and engine steps. It checks
 * tab navigation, the back button and quit popup, credits, tooltips and toasts, the world map, and
 * the checks run when the start button is pressed. The helpers read localized texts and popup
 * fields by name, press Escape and swipe in fixed steps. Each test saves progress first; without a
 * save the menu starts level 0 directly. A run counts as started once StartedLevel is set.
 */
using System;
using System.Linq;
using _WildCity.Rewards;
using CloudOnce;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;
using static MainMenuController;
using TutorialType = TutorialManager.TutorialType;

namespace WildCity.Tests
{
    // The menu scene: the five tabs with back button, quit, credits, tooltips and toasts; the world map; starting a run.
    public class MenuTests : MenuTest
    {
        /// <summary>
        /// Looks a localized string up by key, so the assertions hold in whatever language is
        /// loaded.
        /// </summary>
        static string Text(string key) { return LanguageManager.Instance.GetTextValue(key); }

        int Tab { get { return Scene.MainMenu.CurrentTabIndex; } }

        /// <summary>
        /// Builds a play-anyway question key from its last part, for example "NoMoreSlots".
        /// </summary>
        static string Ask(string question) { return Text("Menu.Popup.PlayAnyway." + question); }

        string Question { get { return Get<Text>(Scene.PlayAnyway, "_text").text; } }

        bool Shown(object popup, string field) { return Get<Component>(popup, field).gameObject.activeSelf; }

        /// <summary>
        /// One step after the key press lets the menu handle Escape before the next assertion.
        /// </summary>
        static void Escape()
        {
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Step();
        }

        [Fact]
        public void TabsBackButtonAndQuit()
        {
            SaveProgress(3);
            OpenMenu();
            Assert.Equal(MENU_TAB_RUN, Tab);
            // The menu's opening must have tracked an event with this token.
            Assert.Contains(com.adjust.sdk.Adjust.TrackedEvents, e => e.eventToken == "mnrch1");
            Assert.True(Tap("NavShop"));
            EngineLoop.RunFor(2f);
            Assert.Equal(MENU_TAB_SHOP, Tab);
            // After two seconds, the tab strip's parent has slid by two screen widths, to within
            // one pixel.
            Assert.InRange(((RectTransform)Scene.Tabs[0].transform.parent).anchoredPosition.x, 2 * MenuScene.W - 1, 2 * MenuScene.W);

            // From the shop, Escape goes back to the run tab; on the run tab it opens the quit
            // popup.
            Escape();
            Assert.Equal(MENU_TAB_RUN, Tab);
            Escape();
            Assert.True(Scene.QuitApp.IsShown());
            Assert.True(Tap("Yes"));
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void BackButtonClosesWhatIsOpenFirst()
        {
            SaveProgress(3);
            // Every tutorial counts as done except the free box pointer and the shop's first-open
            // explanation. The free box became available a minute ago, so the start button shows
            // the pointer.
            SaveTutorials(t => t != TutorialType.FreeBoxPointer && t != TutorialType.ShopFirstOpen);
            CloudVariables.FreeBoxAvailable = DateTime.Now.AddMinutes(-1);
            OpenMenu();
            Assert.True(Tap(Scene.SettingsButton));
            Escape();
            Assert.False(Scene.Settings.IsShown());
            Assert.False(Scene.QuitApp.IsShown());

            // the tutorial's hand points at the free box: the back button waits
            Assert.True(Tap(Scene.StartButton));
            Assert.True(Scene.Tutorial.IsHandActive());
            // With the tutorial hand showing, Escape opens the play-anyway popup; closing that
            // popup ends the hand and marks the pointer tutorial done.
            Escape();
            Assert.True(Scene.PlayAnyway.IsShown());
            Assert.True(Tap(Get<Button>(Scene.PlayAnyway, "_closeButton")));
            Assert.False(Scene.Tutorial.IsHandActive());
            Assert.True(Scene.Tutorial.IsDone(TutorialType.FreeBoxPointer));

            // the shop's first opening explains it: back to the run tab, and the explanation goes
            Assert.True(Tap("NavShop"));
            EngineLoop.RunFor(1f);
            Assert.True(Scene.PopupWindow.IsShown());
            Escape();
            // Two presses close the shop's explanation window without opening the quit popup.
            // After two more, the quit popup is still closed and no quit was requested.
            Escape();
            Assert.False(Scene.PopupWindow.IsShown());
            Assert.False(Scene.QuitApp.IsShown());
            Escape();
            Escape();
            Assert.False(Scene.QuitApp.IsShown());
            Assert.False(Application.QuitRequested);
        }

        [Fact]
        public void SwipeGoesToTheNextTabUnlessAPopupIsOpen()
        {
            SaveProgress(3);
            OpenMenu();
            // A leftward swipe from the run tab goes to the map, a rightward one to the
            // collection. A 50-pixel swipe changes nothing.
            Swipe(1000, 600);
            Assert.Equal(MENU_TAB_MAP, Tab);
            Swipe(100, 500);
            Assert.Equal(MENU_TAB_RUN, Tab);
            Swipe(1000, 950);
            Assert.Equal(MENU_TAB_RUN, Tab);
            Swipe(100, 500);
            Assert.Equal(MENU_TAB_COLLECTION, Tab);
            // Opening the collection must record exactly one inventory-open event that carries a
            // value.
            Assert.Single(GameAnalyticsSDK.GameAnalytics.RecordedEvents, e => e.EventId == "ui:open:inventory" && e.Value.HasValue);
            Swipe(1000, 600);
            // With the settings popup open, the swipe is ignored and the run tab stays.
            Assert.True(Tap(Scene.SettingsButton));
            Swipe(1000, 600);
            Assert.Equal(MENU_TAB_RUN, Tab);
        }

        static void Swipe(float fromX, float toX)
        {
            // Sends six touches: Began at fromX, then quarter steps with Min capping the last at
            // toX, then Ended there. For 1000 to 600 that is 1000, 900, 800, 700, 600, 600. The
            // engine then runs one second.
            for (int i = 0; i <= 5; i++)
            {
                Input.AddTouch(1, new Vector2(fromX + (toX - fromX) * Mathf.Min(i, 4) / 4, 1300), i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved);
                EngineLoop.Step();
            }
            EngineLoop.RunFor(1f);
        }

        [Fact]
        public void CreditsScrollUntilClosed()
        {
            SaveProgress(3);
            OpenMenu();
            Assert.True(Tap(Scene.SettingsButton));
            Assert.True(Tap("Credits"));
            var panel = Get<GameObject>(Scene.Credits, "_panel");
            var text = Get<RectTransform>(Scene.Credits, "_creditsText");
            EngineLoop.RunFor(2f);
            Assert.True(panel.activeSelf);
            // After two seconds, the credits text has scrolled to between 150 and 250. Closing
            // resets it to 0 and leaves settings open.
            Assert.InRange(text.anchoredPosition.y, 150f, 250f);
            Assert.True(Tap(Get<Button>(Scene.Credits, "_closeButton")));
            Assert.False(panel.activeSelf);
            Assert.Equal(0f, text.anchoredPosition.y);
            Assert.True(Scene.Settings.IsShown());
        }

        [Fact]
        public void TooltipsGoWithTheNextTouchOrInTimeAndToastsWithATabChange()
        {
            // The fourth argument holds a tutorial box, which later stops the run from starting.
            SaveProgress(3, 0, 0, RewardBoxFactory.CreateTutorialBox("Box1"));
            OpenMenu();
            var tooltipText = Get<Text>(Scene.Tooltip, "_text");
            Assert.True(Tap(Scene.PowerupInfoButton));
            Assert.Equal(Text("Tooltip.PowerupInfoMain"), tooltipText.text);
            EngineLoop.RunFor(1f);
            Assert.True(Scene.Tooltip.IsShown());
            // A touch elsewhere hides the first tooltip at once; the empty-slot tooltip instead
            // hides by itself within 3.1 seconds.
            Input.AddTouch(1, new Vector2(100, 1300), TouchPhase.Began);
            EngineLoop.Step();
            Assert.False(Scene.Tooltip.IsShown());
            Assert.True(Tap(Scene.Slots[1]));
            Assert.Equal(Text("Tooltip.EmptyBox"), tooltipText.text);
            EngineLoop.RunFor(3.1f);
            Assert.False(Scene.Tooltip.IsShown());

            // a tutorial box still in a slot: the run does not start, a toast says why
            Assert.True(Tap(Scene.StartButton));
            var toast = Scene.Notifications.GetComponentInChildren<Animator>();
            // The toast's animator bool holds its visible state; a tab change clears it, and half
            // a second later the toast object is inactive.
            Assert.True(toast.GetBool("show"));
            Assert.Equal(Text("Menu.Popup.RemainingTutorialBox"), toast.GetComponentInChildren<Text>().text);
            Assert.Null(StartedLevel);
            Assert.True(Tap("NavMap"));
            Assert.False(toast.GetBool("show"));
            EngineLoop.RunFor(0.5f);
            Assert.False(toast.gameObject.activeSelf);
        }

        // --- world map ---

        static LevelSelectionButton LevelButton(int levelNumber)
        {
            // Single throws when zero or several buttons carry the number.
            return UnityEngine.Object.FindObjectsOfType<LevelSelectionButton>().Single(b => b.LevelNumber == levelNumber);
        }

        [Fact]
        public void MapShowsTheReachedLevelsAndSelectsOne()
        {
            SaveProgress(3);
            OpenMenu();
            // With progress 3, level 4 is selected. Buttons 0 to 7 exist, 4 is the last enabled
            // one, and labels are one-based, so button 3 reads "4".
            Assert.Equal(4, LevelSelectionMenu.LevelNumber);
            Assert.True(Tap("NavMap"));
            EngineLoop.RunFor(1f);
            Assert.Equal(Enumerable.Range(0, 8), UnityEngine.Object.FindObjectsOfType<LevelSelectionButton>().Select(b => b.LevelNumber).OrderBy(n => n));
            Assert.True(LevelButton(4).IsEnabled);
            Assert.False(LevelButton(5).IsEnabled);
            Assert.Same(LevelButton(4), LevelSelectionButton.HighlightedButton);
            Assert.Equal("4", LevelButton(3)._LevelNumberText.text);

            // Tapping an enabled level selects it and returns to the run tab. The locked level 5
            // is refused and the selection stays 2.
            Assert.True(Tap(LevelButton(2)));
            Assert.Equal(2, LevelSelectionMenu.LevelNumber);
            Assert.Same(LevelButton(2), LevelSelectionButton.HighlightedButton);
            Assert.Equal(MENU_TAB_RUN, Tab);
            Assert.False(Tap(LevelButton(5)));
            Assert.Equal(2, LevelSelectionMenu.LevelNumber);

            // scrolling up brings the next levels, locked; the decorations scrolled away are kept for them
            Assert.True(Tap("NavMap"));
            EngineLoop.RunFor(1f);
            // Takes the first decoration of every background chunk before scrolling. Unity's null
            // comparison is true for destroyed objects, so the last check fails if any was
            // destroyed.
            var decorations = UnityEngine.Object.FindObjectsOfType<LevelSelectionBackgroundChunk>().Where(c => c.transform.childCount > 0).Select(c => c.transform.GetChild(0)).ToList();
            // Moving the content down by 900 scrolls the map up to later levels; after three
            // frames, button 9 exists and is locked.
            Scene.MapScroll.content.anchoredPosition -= new Vector2(0, 900);
            EngineLoop.Run(3);
            Assert.False(LevelButton(9).IsEnabled);
            Assert.DoesNotContain(decorations, d => d == null);
        }

        [Fact]
        public void AreaBoxOnTheMapShowsItsContent()
        {
            SaveProgress(5);
            OpenMenu();
            Assert.True(Tap("NavMap"));
            EngineLoop.RunFor(1f);
            var chest = LevelButton(6).transform.Find("Chest");
            Assert.False(LevelButton(5).transform.Find("Chest").gameObject.activeSelf);
            Assert.True(Tap(chest));
            Assert.True(Scene.RewardBoxPopup.IsShown());
            // The popup shows the chest's coin range, but offers neither unlocking nor opening
            // from the map.
            Assert.Equal("200-300", Get<Text>(Scene.RewardBoxPopup, "_coinsText").text);
            Assert.False(Shown(Scene.RewardBoxPopup, "_startUnlockButton") || Shown(Scene.RewardBoxPopup, "_openNowButton"));
        }

        [Fact]
        public void WonLevelIsUnlockedOnTheMapAndItsAreaBoxOpened()
        {
            SaveProgress(5, 50);
            OpenMenu();
            // the run won level 6 (index 5), whose end holds an area box (GSAreaBoxConfig Box0: a Normal box at 6)
            CloudVariables.LevelReached = 6;
            // CheckRewardBox returns null here while placing the area box for automatic opening in
            // the menu. A second call with distance 0 leaves that same box in place.
            Assert.Null(PerDistanceBoxes.CheckRewardBox(5, 40, true));
            var areaBox = RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu;
            Assert.Equal(Google2u.GSBoxConfig.rowIds.Normal, areaBox.BoxType);
            Assert.Null(PerDistanceBoxes.CheckRewardBox(5, 0, true));
            Assert.Same(areaBox, RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu);
            LevelSelectionMenu.WonLastLevel = true;

            // A fixed random seed makes the box contents repeatable.
            UnityEngine.Random.InitState(1);
            BackFromRun();
            Assert.Equal(MENU_TAB_MAP, Tab);
            Assert.False(Get<GameObject>(Scene.Loading, "_panel").activeSelf);
            Assert.False(Scene.Input.enabled);
            // Returning from the run shows the map with input off, waits up to 300 frames for the
            // box display, and has already enabled and highlighted the next level.
            Assert.True(EngineLoop.RunUntil(() => Scene.BoxOpenDisplay.gameObject.activeSelf, 300));
            Assert.True(LevelButton(7).IsEnabled);
            Assert.Same(LevelButton(7), LevelSelectionButton.HighlightedButton);
            OpenAllItems();
            // The box adds between 200 and 300 to the 50 saved coins. Two seconds after opening,
            // the menu is back on the run tab with input on.
            Assert.InRange(PlayerInventory.Coins - 50, 200, 300);
            Assert.Null(RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu);
            EngineLoop.RunFor(2f);
            Assert.Equal(MENU_TAB_RUN, Tab);
            Assert.False(LevelSelectionMenu.WonLastLevel);
            Assert.True(Scene.Input.enabled);
        }

        [Fact]
        public void NpcsStandOnTheMapAtTheLevelOfTheirScore()
        {
            SaveProgress(3);
            OpenMenu();
            // Tom's 100 lies in the level whose end (the sum of the lengths so far) first reaches it
            int end = 0, level = -1;
            while (end < 100) end += DifficultyManager.GetLevelLengthForLevel(++level);
            var friend = LevelButton(level).transform.Find("Friends/Friend0");
            Assert.True(friend.gameObject.activeSelf);
            Assert.Equal("NpcTom", friend.GetComponent<Image>().sprite.name);
            Assert.False(LevelButton(level + 1).transform.Find("Friends/Friend0").gameObject.activeSelf);
            // The leaderboard tab holds one entry for each NPC row.
            Assert.Equal(Google2u.GSLeaderboardNPCs.Instance.Rows.Count, Scene.Tabs[4].GetComponentsInChildren<FBUsers>().Length);
        }

        // --- starting a run ---

        [Fact]
        public void StartButtonLoadsTheSelectedLevel()
        {
            SaveProgress(3);
            OpenMenu();
            Assert.True(Tap(Scene.StartButton));
            EngineLoop.Step();
            // Progress 3 starts level 4, and the start is logged with the selected animal.
            Assert.Equal(4, StartedLevel);
            Assert.Contains("[GameAnalytics] design startlevel:Tiger = 1", Log);
        }

        [Fact]
        public void FirstStartGoesStraightToTheFirstLevel()
        {
            OpenMenu();
            Assert.Equal(0, StartedLevel);
        }

        [Fact]
        public void TiredAnimalWakesForALifeAndFullSlotsAskFirst()
        {
            // The third argument gives one life, and the four saved boxes leave no free slot.
            SaveProgress(3, 0, 1, Enumerable.Range(0, 4).Select(i => RewardBoxFactory.CreateGenericRewardBox("Small")).ToArray());
            OpenMenu();
            PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = DateTime.Now.AddMinutes(5);
            Assert.True(Tap(Scene.StartButton));
            Assert.True(Scene.SleepingPopup.IsShown());
            // The full refresh spends the one life and wakes the animal with 150 stamina.
            Assert.True(Tap("FullRefresh"));
            Assert.False(Scene.SleepingPopup.IsShown());
            Assert.Equal(0, PlayerInventory.Lifes);
            Assert.True(PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime <= DateTime.Now);
            Assert.Equal(150, PlayerInventory.SelectedAnimalInfo.Stamina);

            Assert.True(Tap(Scene.StartButton));
            // Full slots bring the play-anyway popup with a warning and no alternative button;
            // answering it starts the run.
            Assert.True(Scene.PlayAnyway.IsShown());
            Assert.Equal(Ask("NoMoreSlots"), Question);
            Assert.True(Get<GameObject>(Scene.PlayAnyway, "_warningIcon").activeSelf);
            Assert.False(Shown(Scene.PlayAnyway, "_alternativeButton"));
            Assert.Null(StartedLevel);
            Assert.True(Tap("PlayAnyway"));
            EngineLoop.Step();
            Assert.NotNull(StartedLevel);
        }

        [Fact]
        public void TiredAnimalWithoutLivesLeadsToTheShop()
        {
            SaveProgress(3);
            OpenMenu();
            var sleepsUntil = DateTime.Now.AddMinutes(5);
            PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = sleepsUntil;
            Assert.True(Tap(Scene.StartButton));
            // Without lives, the full refresh opens the shop instead and leaves the cooldown
            // unchanged.
            Assert.True(Tap("FullRefresh"));
            Assert.False(Scene.SleepingPopup.IsShown());
            Assert.Equal(MENU_TAB_SHOP, Tab);
            Assert.Equal(sleepsUntil, PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime);
            Assert.Null(StartedLevel);
        }

        [Fact]
        public void PlayAnywayQuestionsComeInTurnAtMostEveryTenMinutes()
        {
            var unlocked = RewardBoxFactory.CreateGenericRewardBox("Small");
            unlocked.IsUnlocked = true;
            SaveProgress(3, 0, 0, RewardBoxFactory.CreateGenericRewardBox("Small"), unlocked);
            CloudVariables.FreeBoxAvailable = DateTime.Now.AddMinutes(-1);
            CloudVariables.PowerupsUsed = 30;
            OpenMenu();
            // Hides any open popup and presses start again, returning the question asked or "none"
            // when the run starts instead.
            string Next()
            {
                Scene.PlayAnyway.Hide();
                Tap(Scene.StartButton);
                return Scene.PlayAnyway.IsShown() ? Question : "none";
            }
            // Each press brings the next question in a fixed order. After the four questions, the
            // stored time under "pan_1" is moved 11 minutes back, and the cycle begins again with
            // the first question.
            Assert.Equal(Ask("NoUnlockInProgress"), Next());
            Assert.False(Get<GameObject>(Scene.PlayAnyway, "_warningIcon").activeSelf);
            Assert.Equal(Ask("OpenBoxPossible"), Next());
            Assert.Equal(Ask("PowerupBoxAvailable"), Next());
            Assert.Equal(Ask("FreeBoxAvailable"), Next());
            PlayerPrefs.SetString("pan_1", DateTime.Now.AddMinutes(-11).ToString("o"));
            Assert.Equal(Ask("NoUnlockInProgress"), Next());
            Assert.Null(StartedLevel);
            // Once every question has been asked, nothing stops the start and the level begins.
            Assert.Equal("none", Next());
            Assert.NotNull(StartedLevel);
        }

        [Fact]
        public void PlayAnywayCanLeadToTheAnimalUpgrade()
        {
            SaveProgress(3, 500);
            OpenMenu();
            // Four cards plus 500 coins allow a tiger upgrade. The popup's alternative button
            // leads to the collection tab and no run starts.
            PlayerInventory.AddAnimal(_WildCity.Data.AnimalType.Tiger, 4);
            Assert.True(Tap(Scene.StartButton));
            Assert.Equal(Ask("UpgradeAnimalPossible"), Question);
            Assert.Equal(Text("Menu.Button.Navi.Animals"), Get<Text>(Scene.PlayAnyway, "_alternativeText").text);
            Assert.True(Tap("Alternative"));
            Assert.False(Scene.PlayAnyway.IsShown());
            Assert.Equal(MENU_TAB_COLLECTION, Tab);
            EngineLoop.RunFor(1f);
            Assert.Null(StartedLevel);
        }
    }
}
