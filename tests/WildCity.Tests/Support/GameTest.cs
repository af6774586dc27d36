using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace WildCity.Tests.Support
{
    // Base of every test: a fresh engine, fresh saved data in a folder of its own, the services' stand-ins as on a
    // new device, and the game's log collected; a test fails if the game logged an exception.
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly List<string> Errors = new List<string>();
        readonly string _dataPath;

        protected GameTest()
        {
            EngineLoop.Reset();
            _dataPath = Path.Combine(Path.GetTempPath(), "wildcity-test-" + Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(_dataPath);
            Application.LogWriter = null;
            Application.logMessageReceived += OnLog;
            Application.QuitRequested = false;
            Social.ResetForTest();
            Facebook.Unity.FB.ResetForTest();
            GameAnalyticsSDK.GameAnalytics.ResetForTest();
            com.adjust.sdk.Adjust.ResetForTest();
            UTNotifications.Manager.ResetForTest();
            Galbezo.HapticFeedback.HapticFeedbackPlugin.ResetForTest();
            ForgetGameState();
        }

        // The static state a new process starts with: the engine's settings and what the game keeps in statics.
        protected static void ForgetGameState()
        {
            EngineLoop.FrameTime = 1f / 30f;
            Time.timeScale = 1f;
            QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);
            AudioListener.volume = 1f;
            SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
            PlayerInventory.DebugClearAnimals();
            PlayerInventory.DebugClearPowerups();
            typeof(_WildCity.Rewards.RewardBoxesInventory).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            PlayerInventory.ClearEvents();
            PlayerInventory.DebugStartWithoutMenu = false;
            ((System.Collections.IList)typeof(_WildCity.PowerUp.AchievementsManager).GetField("UpdateQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            typeof(_WildCity.Map.SkipCutcenePanel).Assembly.GetType("_WildCity.Map.CutsceneManager")
                .GetField("_hasPlayedScene", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            LevelSelectionMenu.WonLastLevel = false;
            _WildCity.Map.MapManager.StartupParameters = null;
            _WildCity.Map.MapManager.LastPlayedLevel = -1;
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            Log.Add(message);
            if (type == LogType.Exception) Errors.Add(message + "\n" + stackTrace);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Application.logMessageReceived -= OnLog;
            try { Directory.Delete(_dataPath, true); } catch (IOException) { }
            Assert.True(Errors.Count == 0, "The game logged exceptions:\n" + string.Join("\n", Errors));
        }

        // Sets a field of a game object as the scene or prefab would (serialized fields are private).
        protected static T Set<T>(T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        protected static object Get(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        // A scene object made inactive, so that its fields can be set before Awake runs (call Activate after).
        protected static T Make<T>(string name, Transform parent = null, bool ui = false) where T : Component
        {
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        protected static void Activate(params Component[] components)
        {
            foreach (var c in components) c.gameObject.SetActive(true);
        }
    }
}
