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
using Xunit;

namespace WildCity.Tests.Support
{
    // Base of the menu's tests: the saved data of a player, the objects the start scene (LoadingInitial) leaves for
    // the menu, and the menu opened as the app start opens it. The game scene is only recorded (GameLoads).
    public abstract class MenuTest : GameTest
    {
        protected readonly List<ProcedualLevelParametersOverride> GameLoads = new List<ProcedualLevelParametersOverride>();

        protected MenuScene Scene { get { return MenuScene.Current; } }

        protected MenuTest()
        {
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.High;
            MenuScene.Register();
            EngineLoop.RegisterScene("Game", () => GameLoads.Add(MapManager.StartupParameters));
        }

        // The saved game of a player who has won levelReached (all tutorials and tutorial boxes seen, the free box
        // opened a while ago, today's special offer seen), with these boxes in the slots.
        protected static void SaveProgress(int levelReached, int coins = 0, int lifes = 0, params RewardBox[] boxes)
        {
            CloudVariables.LevelReached = levelReached;
            CloudVariables.TutorialBoxIndex = Mathf.Clamp(levelReached + 1, 0, 4);
            CloudVariables.FreeBoxAvailable = System.DateTime.Now.AddHours(1);
            PlayerPrefs.SetString("ShopPackages.LastOffer", System.DateTime.Now.ToString("o"));
            DBManager.SetFunds("coins", coins);
            DBManager.SetFunds("lifes", lifes);
            SaveTutorials(t => true);
            SaveBoxes(boxes);
        }

        protected static void SaveTutorials(System.Func<TutorialManager.TutorialType, bool> done)
        {
            var types = System.Enum.GetValues(typeof(TutorialManager.TutorialType)).Cast<TutorialManager.TutorialType>().Where(t => t != 0 && done(t));
            CloudVariables.TutorialsDone = CloudOnceUtils.ToBase64String("{\"TutorialsDone\":[" + string.Join(",", types.Select(t => (int)t)) + "]}");
        }

        protected static void SaveBoxes(params RewardBox[] boxes)
        {
            var inventory = new RewardBoxesInventory(4);
            for (int i = 0; i < boxes.Length; i++) inventory.RewardBoxes[i] = boxes[i];
            CloudVariables.RewardBoxInventory = CloudOnceUtils.ToBase64String(JsonUtility.ToJson(inventory));
            RewardBoxesInventory.Load();
        }

        // What LoadingInitial creates and keeps, then the app start: the saved game loaded, the menu scene loaded.
        protected void OpenMenu()
        {
            var start = new GameObject("AppStart");
            start.SetActive(false);
            start.AddComponent<AppStartManager>();
            start.AddComponent<AudioListener>();
            start.AddComponent<AudioManager>();
            MenuScene.Wire(start.AddComponent<GameSettings>(), "_mixer", new AudioMixer { name = "Mixer" });
            start.AddComponent<LocalNotificationsManager>();
            start.SetActive(true);
            new GameObject("CloudManager").AddComponent<CloudManager>();
            var adjust = new GameObject("Adjust");
            adjust.SetActive(false);
            adjust.AddComponent<AdjustTracking>().tokenMap = Resources.Load<EventTokenMap>("EventTokenMap");
            adjust.SetActive(true);
            CreateAppRatePopup();
            IAPManager.GetInstance();
            EngineLoop.RunUntil(() => PlayerInventory.HasLoaded && AppStartManager.LoadingProgress >= 0.4f, 10);

            SceneManager.LoadScene("Menu");
            EngineLoop.RunFor(1f);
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
            Assert.True(EngineLoop.RunUntil(() => { Input.PressKey(KeyCode.Return); return !Scene.BoxOpenDisplay.gameObject.activeSelf; }, 600));
        }

        static void CreateAppRatePopup()
        {
            var root = MenuScene.Node("AppRatePopup", null, 0, 0, MenuScene.W, MenuScene.H, false);
            root.AddComponent<Canvas>().sortingOrder = 10;
            var bg = MenuScene.Bg(root.transform, "Bg");
            var panel = MenuScene.Node("Panel", root.transform, 0, 0, 900, 900, false).transform;
            Button Btn(string name, float y) { return MenuScene.Node(name, panel, 0, y, 300, 120).AddComponent<Image>().gameObject.AddComponent<Button>(); }
            MenuScene.Wire(root.AddComponent<AppRatePopup>(), "_panel", panel.gameObject, "_bg", bg,
                "_rateButton", Btn("Rate", 200), "_laterButton", Btn("Later", 0), "_neverButton", Btn("Never", -200));
            root.SetActive(true);
        }

        protected static T Get<T>(object target, string field) { return (T)Get(target, field); }

        // A tap on a UI object of the running scene (or the one of that name), as the player taps it; the frame is run.
        protected static bool Tap(string name) { return Tap(GameObject.Find(name).transform); }

        protected static bool Tap(Component target)
        {
            bool clicked = UnityEngine.EventSystems.EventSystem.Click(target.gameObject);
            EngineLoop.Step();
            return clicked;
        }
    }
}
