using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using WildCity.Host;
using Xunit;

namespace WildCity.Tests.Support
{
    // Base of every test: a fresh engine with the program's scenes, fresh saved data in a folder of its own, the
    // services' stand-ins as on a new device, and the game's log collected; a test fails if the game logged an exception.
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly List<string> Errors = new List<string>();
        readonly string _dataPath;

        // Whether the last StartApp went through the quality test.
        protected bool QualityTestRan;

        protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

        protected GameTest()
        {
            EngineLoop.Reset();
            Scenes.Register();
            // Each test gets a new temp folder with a 32-digit GUID in its name, so no two tests
            // share saved data.
            _dataPath = Path.Combine(Path.GetTempPath(), "wildcity-test-" + Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(_dataPath);
            Application.LogWriter = null;
            // OnLog is removed in Dispose. A handler left attached would collect log lines from
            // later tests.
            Application.logMessageReceived += OnLog;
            Application.QuitRequested = false;
            Social.ResetForTest();
            Facebook.Unity.FB.ResetForTest();
            GameAnalyticsSDK.GameAnalytics.ResetForTest();
            com.adjust.sdk.Adjust.ResetForTest();
            UTNotifications.Manager.ResetForTest();
            ForgetGameState();
        }

        // The static state a new process starts with: the engine's settings and what the game keeps in statics.
        protected static void ForgetGameState()
        {
            EngineLoop.FrameTime = 1f / 30f;
            Time.timeScale = 1f;
            // The highest quality level is the last index of QualitySettings.names.
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            AudioListener.volume = 1f;
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
            PlayerInventory.DebugClearAnimals();
            PlayerInventory.DebugClearPowerups();
            // These statics are reached by field and type name. If one is renamed, GetField or
            // GetType returns null and these lines throw.
            typeof(_WildCity.Rewards.RewardBoxesInventory).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            PlayerInventory.ClearEvents();
            ((System.Collections.IList)typeof(_WildCity.PowerUp.AchievementsManager).GetField("UpdateQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(_WildCity.Map.SkipCutcenePanel).Assembly.GetType("_WildCity.Map.CutsceneManager")
                .GetField("_hasPlayedScene", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            LevelSelectionMenu.WonLastLevel = false;
            _WildCity.Map.MapManager.StartupParameters = null;
            // -1 stands for no level played yet.
            _WildCity.Map.MapManager.LastPlayedLevel = -1;
        }

        // The app starts on this device (its saved data kept), as the program starts it: a new process, with the
        // engine's defaults and nothing of the game in memory, loads the first scene and runs until the menu is loaded.
        // frameTime: the device's frame time, asked for each frame.
        protected void StartApp(Func<float> frameTime = null)
        {
            // The data path is kept, so the next start reads what earlier starts saved.
            EngineLoop.Reset();
            ForgetGameState();
            QualityTestRan = false;
            SceneManager.LoadScene("LoadingInitial");
            bool reached = EngineLoop.RunUntil(() =>
            {
                // The frame time is asked for before each check, so it can depend on the quality
                // level active in that frame.
                if (frameTime != null) EngineLoop.FrameTime = frameTime();
                // PerformanceTest is active only for some frames on the way to the menu, so every
                // frame is checked and a single hit is kept.
                QualityTestRan |= ActiveScene == "PerformanceTest";
                return ActiveScene == "Menu";
            }, 3000);
            Assert.True(reached, "the app did not reach the menu");
            EngineLoop.Run(5);
        }

        // The app start, from LoadingInitial to the menu, until the loading bar has made way for it.
        protected void OpenMenu()
        {
            StartApp();
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("LoadingBar") == null, 300), "the loading bar stayed");
        }

        // The player's accounts on this device, in the file the program reads them from (accounts.json in the data
        // folder): the given members, e.g. "\"googlePlay\": {\"id\": \"g1\", \"name\": \"Me\"}".
        protected static void SaveAccounts(params string[] accounts)
        {
            // The members are wrapped in braces, so calling this with no arguments writes "{}".
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "accounts.json"), "{" + string.Join(", ", accounts) + "}");
        }

        // The settings popup, opened with its button on the menu's run tab (a tutorial's popup window closed first).
        protected static void OpenSettings()
        {
            if (MenuScene.Current.PopupWindow.IsShown()) Assert.True(UnityEngine.EventSystems.EventSystem.Click("Ok"));
            Assert.True(UnityEngine.EventSystems.EventSystem.Click("SettingsButton"));
            EngineLoop.Step();
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            Log.Add(message);
            // Only exceptions fail a test. Errors and warnings are only added to Log.
            if (type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Application.logMessageReceived -= OnLog;
            // A folder that cannot be deleted is left behind. The assert comes last so that the
            // engine reset and the handler removal happen even when it fails.
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
            Assert.True(Errors.Count == 0, "The game logged exceptions:\n" + string.Join("\n", Errors));
        }
    }
}
