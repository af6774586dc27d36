using System.Collections.Generic;
using System.Linq;
using _WildCity;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Rewards;
using CloudOnce;
using CloudOnce.Internal.Utils;
using Galbezo.Tracking.Adjust;
using SIS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WildCity.Host;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests.Support
{
    // Base of the menu's tests: the saved data of a player, and the app started as the program starts it, up to
    // the menu.
    public abstract class MenuTest : GameTest
    {
        protected MenuScene Scene { get { return MenuScene.Current; } }

        protected MenuTest()
        {
            // A quality level is already set, so StartApp does not go through the quality test.
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.High;
        }

        // The saved game of a player who has won levelReached (all tutorials and tutorial boxes seen, the free box
        // opened a while ago, today's special offer seen), with these boxes in the slots.
        protected static void SaveProgress(int levelReached, int coins = 0, int lifes = 0, params RewardBox[] boxes)
        {
            CloudVariables.LevelReached = levelReached;
            // The tutorial box index is one more than the level, capped at 4. Level 1 gives 2, and
            // level 5 or higher gives 4.
            CloudVariables.TutorialBoxIndex = Mathf.Clamp(levelReached + 1, 0, 4);
            CloudVariables.FreeBoxAvailable = System.DateTime.Now.AddHours(1);
            // "o" is the round-trip date format.
            PlayerPrefs.SetString("ShopPackages.LastOffer", System.DateTime.Now.ToString("o"));
            DBManager.SetFunds("coins", coins);
            DBManager.SetFunds("lifes", lifes);
            SaveTutorials(t => true);
            SaveBoxes(boxes);
        }

        protected static void SaveTutorials(System.Func<TutorialManager.TutorialType, bool> done)
        {
            // Tutorial type 0 is never saved as done.
            var types = System.Enum.GetValues(typeof(TutorialManager.TutorialType)).Cast<TutorialManager.TutorialType>().Where(t => t != 0 && done(t));
            // This has the same shape that TutorialTests.Saved parses.
            CloudVariables.TutorialsDone = CloudOnceUtils.ToBase64String("{\"TutorialsDone\":[" + string.Join(",", types.Select(t => (int)t)) + "]}");
        }

        protected static void SaveBoxes(params RewardBox[] boxes)
        {
            var inventory = new RewardBoxesInventory(4);
            // Boxes fill the slots in order from slot 0. Slots past the given boxes are left as
            // the new inventory made them.
            for (int i = 0; i < boxes.Length; i++) inventory.RewardBoxes[i] = boxes[i];
            CloudVariables.RewardBoxInventory = CloudOnceUtils.ToBase64String(JsonUtility.ToJson(inventory));
            // Load makes RewardBoxesInventory.Instance reflect the data just saved.
            RewardBoxesInventory.Load();
        }

        // The level the menu started: the game scene is loaded and plays it (null while the menu is up).
        protected static int? StartedLevel
        {
            get { return ActiveScene == MapManager.GameSceneName ? MapManager.StartupParameters.LevelNumber : (int?)null; }
        }

        // Back from a run: the game scene loads the menu again (the kept objects stay).
        protected static void BackFromRun()
        {
            MapManager.LoadMenuLevel();
            EngineLoop.RunFor(1f);
        }

        // The box opening screen is gone through item by item, a tap each.
        protected void OpenAllItems()
        {
            Assert.True(Scene.BoxOpenDisplay.gameObject.activeSelf);
            // Return is pressed every frame until the display closes, for at most 600 frames.
            Assert.True(EngineLoop.RunUntil(() => { Input.PressKey(KeyCode.Return); return !Scene.BoxOpenDisplay.gameObject.activeSelf; }, 600));
        }

        // A tap on a UI object of the running scene (or the one of that name), as the player taps it; the frame is run.
        protected static bool Tap(string name) { return Tap(GameObject.Find(name).transform); }

        protected static bool Tap(Component target)
        {
            // The frame runs after the click, so its effects are visible to the caller. The result
            // is whether the click was taken.
            bool clicked = UnityEngine.EventSystems.EventSystem.Click(target.gameObject);
            EngineLoop.Step();
            return clicked;
        }
    }
}
