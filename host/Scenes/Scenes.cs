/*
 * Builds the first two scenes in code and registers them by name with EngineLoop, along with the
 * menu and game scenes. LoadingInitial makes each object with Make. It nests UI children under
 * them with Ui and Stretch, and passes references to named members through Wire and Set. Children
 * are switched on one by one, and the top-level objects go to Activate last. The loading canvas
 * sorts at 100, above the rating popup's canvas at 50. PerformanceTest makes only a
 * TestQualitySettings object with its _testDuration set to 1.
 */
using _WildCity;
using Galbezo.Tracking.Adjust;
using SIS;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static WildCity.Host.Wiring;

namespace WildCity.Host
{
    // The scenes the game loads, as the Unity project holds them: "LoadingInitial" (the first scene, whose objects
    // stay for the rest of the run), "PerformanceTest", "Menu" and "Game".
    public static class Scenes
    {
        public static void Register()
        {
            EngineLoop.RegisterScene("LoadingInitial", LoadingInitial);
            EngineLoop.RegisterScene("PerformanceTest", PerformanceTest);
            // MenuScene and GameScene register their own scenes instead of being listed here.
            MenuScene.Register();
            GameScene.Register();
        }

        public static void LoadingInitial()
        {
            // Made with no parent, so it is a top-level object; it is activated with the other
            // roots at the end.
            var cloud = Make<CloudManager>("CloudManager");

            // The loading canvas: AppStartManager keeps its root, and with it the bar and the managers below it.
            var appStart = Make<AppStartManager>("AppStart", ui: true);
            // Sort order 100 draws the loading canvas over the rating popup's canvas, which uses
            // 50.
            appStart.gameObject.AddComponent<Canvas>().sortingOrder = 100;
            var overlay = Stretch(Ui<Image>("Overlay", appStart.transform)); // takes the taps while loading
            var bar = Make<AppStartLoadingBar>("LoadingBar", appStart.transform, true);
            var loading = Ui<Image>("Loading", bar.transform);
            ((RectTransform)loading.transform).sizeDelta = new Vector2(800, 40);
            // Stretched, the filler covers the whole 800x40 Loading image.
            var filler = Stretch(Ui<Image>("BarFiller", loading.transform));
            // The bar starts empty.
            filler.fillAmount = 0f;
            var splash = Stretch(Ui<Image>("Splash", bar.transform));
            // Wire takes member names paired with values; the filler goes in as its Image and the
            // others as GameObjects.
            Wire(bar, "overlay", overlay.gameObject, "loading", loading.gameObject, "splash", splash.gameObject, "barFiller", filler);
            bar.gameObject.SetActive(true);

            var settings = Make<GameSettings>("GameSettings", appStart.transform);
            Set(settings, "_mixer", new AudioMixer { name = "Mixer" });
            settings.gameObject.SetActive(true);
            var audio = Make<AudioManager>("AudioManager", appStart.transform);
            // Unity hears a scene through an active AudioListener, and this is the one
            // LoadingInitial adds.
            audio.gameObject.AddComponent<AudioListener>();
            audio.gameObject.SetActive(true);
            Make<LocalNotificationsManager>("LocalNotificationsManager", appStart.transform).gameObject.SetActive(true);
            Make<AWSCloudSync>("AWSCloudSync", appStart.transform).gameObject.SetActive(true);

            var adjust = Make<AdjustTracking>("Adjust");
            adjust.gameObject.AddComponent<com.adjust.sdk.Adjust>();
            // Resources.Load gives null when no EventTokenMap asset is found, and tokenMap is then
            // set to null.
            Set(adjust, "tokenMap", Resources.Load<EventTokenMap>("EventTokenMap"));

            // The rating popup: a root with its own canvas, kept from scene to scene.
            var rate = Make<AppRatePopup>("AppRatePopup", ui: true);
            rate.gameObject.AddComponent<Canvas>().sortingOrder = 50;
            var bg = Stretch(Ui<Image>("Bg", rate.transform));
            // The stretched background does not catch taps, so they pass through it.
            bg.raycastTarget = false;
            var panel = Ui<Image>("Panel", rate.transform);
            // Rows 0, 1 and 2 place the three buttons at y 200, 120 and 40 on the panel.
            Wire(rate, "_panel", panel.gameObject, "_bg", bg, "_rateButton", Ui<Button>("RateButton", panel.transform, 0),
                "_laterButton", Ui<Button>("LaterButton", panel.transform, 1), "_neverButton", Ui<Button>("NeverButton", panel.transform, 2));
            // Only the panel is hidden; the popup's root and canvas stay active once they are
            // activated.
            panel.gameObject.SetActive(false);

            // The returned instance is not kept. The call comes after every object is built and
            // before the roots are activated.
            IAPManager.GetInstance();
            Activate(cloud, appStart, adjust, rate);
        }

        public static void PerformanceTest()
        {
            var test = Make<TestQualitySettings>("TestQualitySettings");
            Set(test, "_testDuration", 1f);
            Activate(test);
        }

        // Covers its parent.
        static T Stretch<T>(T c) where T : Component
        {
            var rt = (RectTransform)c.transform;
            // With anchors at 0 and 1 and no extra size, the rect equals its parent's, so under
            // the 800x40 Loading image the filler is also 800x40.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            return c;
        }

        // A UI object with a component, active, 200x60 at row `row` of its parent.
        static T Ui<T>(string name, Transform parent, int row = -1) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the local position, rotation and scale as set, instead of
            // adjusting them to hold the world pose.
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            if (row >= 0)
            {
                rt.sizeDelta = new Vector2(200, 60);
                // Row 0 is at y 200, row 1 at 120 and row 2 at 40; the 80 step leaves 20 between
                // items 60 high.
                rt.anchoredPosition = new Vector2(0, 200 - row * 80);
            }
            // Buttons and other Selectables also get an Image, so they have something visible;
            // other types get only T.
            if (typeof(Selectable).IsAssignableFrom(typeof(T))) go.AddComponent<Image>();
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
