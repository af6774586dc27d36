using System;
using System.Reflection;
using _WildCity.Rewards;
using Galbezo.Tracking.Adjust;
using SIS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WildCity.Tests.Support
{
    // The scenes of the app start as Unity's scenes hold them: "LoadingInitial" (the first scene) and
    // "PerformanceTest"; a stand-in "Menu" that only records its load (the real Menu scene is built elsewhere); the
    // settings popup of the menu. Tests of the start derive from this class.
    public abstract class StartScenes : GameTest
    {
        // How many times the scenes were loaded (the stand-in Menu, the performance test).
        protected int MenuLoads, PerformanceTestLoads;

        protected StartScenes()
        {
            EngineLoop.RegisterScene("LoadingInitial", LoadingInitial);
            EngineLoop.RegisterScene("PerformanceTest", () => { PerformanceTestLoads++; PerformanceTest(); });
            EngineLoop.RegisterScene("Menu", () => { MenuLoads++; Menu(); });
        }

        public override void Dispose()
        {
            ForgetGameState();
            base.Dispose();
        }

        // The menu's level map is ready (LevelSelectionMenu sets the loading progress to 1): the loading bar goes.
        protected static void MenuReady()
        {
            AppStartManager.LoadingProgress = 1f;
            EngineLoop.RunFor(1.5f);
        }

        // The app starts on this device (its saved data kept): a new process, with the engine's defaults and nothing
        // of the game in memory, loads the first scene and runs until the menu is loaded. frameTime: the device's
        // frame time, asked for each frame.
        protected void StartApp(Func<float> frameTime = null)
        {
            EngineLoop.Reset();
            ForgetGameState();
            int loads = MenuLoads;
            SceneManager.LoadScene("LoadingInitial");
            bool reached = EngineLoop.RunUntil(() =>
            {
                if (frameTime != null) EngineLoop.FrameTime = frameTime();
                return MenuLoads > loads;
            }, 3000);
            Xunit.Assert.True(reached, "the app did not reach the menu");
            EngineLoop.Run(5);
        }

        public static void LoadingInitial()
        {
            var cloud = Make<CloudManager>("CloudManager");

            // The loading canvas: AppStartManager keeps its root, and with it the bar and the managers below it.
            var appStart = Make<AppStartManager>("AppStart", ui: true);
            appStart.gameObject.AddComponent<Canvas>().sortingOrder = 100;
            var overlay = Stretch(Ui<Image>("Overlay", appStart.transform)); // takes the taps while loading
            var bar = Make<AppStartLoadingBar>("LoadingBar", appStart.transform, true);
            var loading = Ui<Image>("Loading", bar.transform);
            ((RectTransform)loading.transform).sizeDelta = new Vector2(800, 40);
            var filler = Stretch(Ui<Image>("BarFiller", loading.transform));
            filler.fillAmount = 0f;
            var splash = Stretch(Ui<Image>("Splash", bar.transform));
            Set(bar, "overlay", overlay.gameObject);
            Set(bar, "loading", loading.gameObject);
            Set(bar, "splash", splash.gameObject);
            Set(bar, "barFiller", filler);
            bar.gameObject.SetActive(true);

            var settings = Make<GameSettings>("GameSettings", appStart.transform);
            Set(settings, "_mixer", new AudioMixer { name = "MainMixer" });
            settings.gameObject.SetActive(true);
            var audio = Make<AudioManager>("AudioManager", appStart.transform);
            audio.gameObject.AddComponent<AudioListener>();
            audio.gameObject.SetActive(true);
            Make<LocalNotificationsManager>("LocalNotificationsManager", appStart.transform).gameObject.SetActive(true);

            var adjust = Make<AdjustTracking>("Adjust");
            Set(adjust, "tokenMap", Resources.Load<EventTokenMap>("EventTokenMap"));

            // The rating popup: a root with its own canvas, kept from scene to scene.
            var rate = Make<AppRatePopup>("AppRatePopup", ui: true);
            rate.gameObject.AddComponent<Canvas>().sortingOrder = 50;
            var bg = Stretch(Ui<Image>("Bg", rate.transform));
            bg.raycastTarget = false;
            var panel = Ui<Image>("Panel", rate.transform);
            Set(rate, "_panel", panel.gameObject);
            Set(rate, "_bg", bg);
            Set(rate, "_rateButton", Ui<Button>("RateButton", panel.transform));
            Set(rate, "_laterButton", Ui<Button>("LaterButton", panel.transform));
            Set(rate, "_neverButton", Ui<Button>("NeverButton", panel.transform));
            panel.gameObject.SetActive(false);

            IAPManager.GetInstance();
            Activate(cloud, appStart, adjust, rate);
        }

        public static void PerformanceTest()
        {
            var test = Make<TestQualitySettings>("TestQualitySettings");
            Set(test, "_testDuration", 1f);
            Activate(test);
        }

        // The menu as far as the start needs it: the menu's root (MenuParent), which reports the menu reached.
        public static void Menu()
        {
            var menu = Make<MenuParent>("Menu", ui: true);
            menu.gameObject.AddComponent<Canvas>();
            Set(menu, "_rectMask", menu.gameObject.AddComponent<RectMask2D>());
            Set(menu, "_bgMusic", Ui<RectTransform>("BgMusic", menu.transform).gameObject);
            Activate(menu);
        }

        // The menu's settings popup (hidden until Show) with its volume slider and language list, and an EventSystem.
        public static SettingsPopupscript SettingsPopup()
        {
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            var canvas = new GameObject("Settings", typeof(RectTransform), typeof(Canvas));
            var popup = Make<SettingsPopupscript>("SettingsPopup", canvas.transform, true);
            var bg = Stretch(Ui<Image>("SettingsBg", popup.transform));
            var panel = Ui<Image>("SettingsPanel", popup.transform);
            Set(popup, "_panel", panel.gameObject);
            Set(popup, "_bg", bg);
            string[] toggles = { "_soundToggle", "_musicToggle", "_notificationsToggle", "_shadowsToggle" };
            for (int i = 0; i < toggles.Length; i++)
            {
                var toggle = Ui<Toggle>(toggles[i].Substring(1), panel.transform, i);
                toggle.gameObject.AddComponent<Image>();
                Set(popup, toggles[i], toggle);
            }
            var close = Ui<Button>("CloseButton", panel.transform, toggles.Length);
            close.gameObject.AddComponent<Image>();
            Set(popup, "_closeButton", close);
            var slider = Ui<Slider>("VolumeSlider", panel.transform, toggles.Length + 1);
            slider.gameObject.AddComponent<Image>();
            slider.gameObject.AddComponent<VolumeSlider>();

            var languagePanel = Ui<Image>("LanguagePanel", canvas.transform);
            var languages = Make<LanguageSelectionMenu>("Languages", languagePanel.transform, true);
            var template = Ui<Toggle>("LanguageTemplate", languages.transform, 0);
            template.gameObject.AddComponent<Image>();
            Ui<Text>("Label", template.transform);
            Set(languages, "_bg", languagePanel);
            Set(languages, "_panel", languagePanel.gameObject);
            Set(languages, "_settingsBg", bg);
            Set(languages, "_settingsPanel", panel.gameObject);
            languagePanel.gameObject.SetActive(false);
            // The settings' language button: its click (set in the scene) swaps the settings for the language list.
            var languageButton = Ui<Button>("LanguageButton", panel.transform, toggles.Length + 2);
            languageButton.gameObject.AddComponent<Image>();
            languageButton.onClick.AddListener(() =>
            {
                panel.gameObject.SetActive(false);
                bg.raycastTarget = false;
                languagePanel.gameObject.SetActive(true);
                languagePanel.raycastTarget = true;
            });
            bg.raycastTarget = false;
            panel.gameObject.SetActive(false);
            Activate(popup, languages);
            return popup;
        }

        // Covers its parent.
        static T Stretch<T>(T c) where T : Component
        {
            var rt = (RectTransform)c.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return c;
        }

        // A UI object with a component, active, 200x60 at row `row` of its parent.
        static T Ui<T>(string name, Transform parent, int row = -1) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            if (row >= 0)
            {
                rt.sizeDelta = new Vector2(200, 60);
                rt.anchoredPosition = new Vector2(0, 200 - row * 80);
            }
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
