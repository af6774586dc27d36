/*
 * Builds the "Game" scene in code. Each manager, the player, the camera rig, the markers and the
 * UI is made as a GameObject, its serialized fields are filled by name with loaded Resources
 * assets, clips, curves or newly made children, and the objects are activated together. Build
 * stores the new instance in Current first, so every builder writes into that one object. BuildUi
 * must run before BuildRunEnd, which reads the canvas, ResultsMenu's pause button, ContinueMenu's
 * distance bar and the PopupManager made there. A missing asset makes Load throw, and that stops
 * the build.
 */
using System;
using _WildCity;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.PowerUp;
using _WildCity.Procedual;
using _WildCity.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static WildCity.Host.Wiring;

namespace WildCity.Host
{
    // The game scene ("Game", loaded by MapManager.LoadGameLevel) as the Unity scene holds it: its objects with their
    // real components and serialized references, wired before they wake up. Build() is the scene's builder (Register()
    // registers it); the references stay in Current, named, for the tests and for the jobs built on this scene.
    // Art is blank (Resources placeholders); of the UI there is what the run touches: coin counter, powerup bar,
    // popups, the continue screen and the results.
    public sealed partial class GameScene
    {
        /// <summary>
        /// Replaced on each Build, so it refers to the latest built scene; it is null until the
        /// game scene is first built.
        /// </summary>
        public static GameScene Current { get; private set; }

        public MapManager MapManager;
        public CameraController CameraController;
        public Camera Camera;
        public Player Player;
        public CoinSpawner CoinSpawner;
        public PowerupManager PowerupManager;
        public GraphicsManager GraphicsManager;
        public ScoreManager ScoreManager;
        public IngameParticleManager ParticleManager;
        public TutorialManager TutorialManager;
        public FriendScoreSpawner FriendScoreSpawner;
        public RescueRingMarker RescueRingMarker;
        public EventSystem EventSystem;
        public Canvas Canvas;
        public CoinCounter CoinCounter;
        public Text CoinText;
        public PowerupUI PowerupUI;
        public ContinueMenu ContinueMenu;
        public ResultsMenu ResultsMenu;
        public DeathMenu DeathMenu;
        public EndgameMenu EndgameMenu;
        public AdManager AdManager;
        public PopupManager PopupManager;
        public _WildCity.Menu.PauseMenu PauseMenu;
        public SkipCutcenePanel SkipCutcenePanel;

        /// <summary>
        /// EngineLoop keeps Build under MapManager.GameSceneName, the same name the scene is loaded
        /// by.
        /// </summary>
        public static void Register()
        {
            EngineLoop.RegisterScene(MapManager.GameSceneName, Build);
        }

        public static void Build()
        {
            // Assigned before anything is made, so all the fields below land on the instance
            // Current returns.
            var s = Current = new GameScene();

            s.MapManager = Make<MapManager>("MapManager");
            s.ScoreManager = Make<ScoreManager>("ScoreManager");

            s.CoinSpawner = Make<CoinSpawner>("CoinSpawner");
            Set(s.CoinSpawner, "_coinPrefab", Load<GameObject>("MapElements/Coin"));
            Set(s.CoinSpawner, "_diamondPrefab", Load<GameObject>("MapElements/Diamond"));
            Set(s.CoinSpawner, "_boxPrefab", Load<GameObject>("MapElements/Box"));
            Set(s.CoinSpawner, "_bananaPrefab", Load<GameObject>("MapElements/Banana"));
            Set(s.CoinSpawner, "_coinCollectSound", Clip("CoinCollect"));
            Set(s.CoinSpawner, "_diamondCollectSound", Clip("DiamondCollect"));
            Set(s.CoinSpawner, "_boxCollectSound", Clip("BoxCollect"));
            // The box settings object is fetched from CoinSpawner and its particle fields are set
            // on it directly; one loaded Burst prefab serves the box, banana and coin effects.
            var boxSpawn = (CoinSpawner.BoxSpawningSettings)Get(s.CoinSpawner, "_boxSpawnSettings");
            boxSpawn.BoxDestroyParticlePrefab = Load<ParticleSystem>("Particles/Burst");
            boxSpawn.BananaFlyParticlePrefab = boxSpawn.BoxDestroyParticlePrefab;
            boxSpawn.CoinFlyParticlePrefab = boxSpawn.BoxDestroyParticlePrefab;

            s.PowerupManager = Make<PowerupManager>("PowerupManager");
            Set(s.PowerupManager, "_blinkCurve", Curve(0f, 0f, 1f, 1f));
            Set(s.PowerupManager, "_powerupMaterial", Load<Material>("Materials/Powerup"));

            s.GraphicsManager = Make<GraphicsManager>("GraphicsManager");
            Set(s.GraphicsManager, "_meshMaterial", Load<Material>("Materials/Environment"));

            s.ParticleManager = Make<IngameParticleManager>("IngameParticleManager");
            Set(s.ParticleManager, "_diamondCollectParticle", Child<ParticleSystem>("DiamondParticle", s.ParticleManager.transform));

            s.FriendScoreSpawner = Make<FriendScoreSpawner>("FriendScoreSpawner");
            Set(s.FriendScoreSpawner, "_friendScoreDisplayPrefab", Load<GameObject>("MapElements/FriendScore"));

            s.TutorialManager = Make<TutorialManager>("TutorialManager");
            // The enum type is read from the field's declared type by reflection and the member is
            // parsed by name, so the enum type need not be named here; an unknown member name
            // makes Enum.Parse throw.
            Set(s.TutorialManager, "_mode", Enum.Parse(Field(s.TutorialManager, "_mode").FieldType, "Ingame"));
            Set(s.TutorialManager, "_tapTutorialPrefab", Load<GameObject>("Tutorial/TapHint"));
            Set(s.TutorialManager, "_swipeTutorialPrefab", Load<GameObject>("Tutorial/SwipeHint"));
            Set(s.TutorialManager, "_blockerTutorialSection", Load<Section>("Sections/BlockerFirst"));
            Set(s.TutorialManager, "_rescueRingTapPrefab", Load<GameObject>("Tutorial/RescueRingTap"));
            // The mapping is used through the non-generic IDictionary, so Add throws if a powerup
            // type is already present; three powerup types get tutorial sections here.
            var powerupSections = (System.Collections.IDictionary)Get(s.TutorialManager, "_powerupSectionMapping");
            powerupSections.Add(PowerupType.CoinMagnet, Load<Section>("Sections/CoinMagnetTutorial"));
            powerupSections.Add(PowerupType.HordeCall, Load<Section>("Sections/TurtlePowerupTutorial"));
            powerupSections.Add(PowerupType.BirdCall, Load<Section>("Sections/BirdCallPowerupTutorial"));

            // the camera rig: the controller moves and turns the camera it carries
            s.Camera = Make<Camera>("Main Camera");
            // The MainCamera tag is what Camera.main looks up.
            s.Camera.gameObject.tag = "MainCamera";
            // Tilted 50 degrees about the X axis, so the camera looks down at an angle.
            s.Camera.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
            s.CameraController = s.Camera.gameObject.AddComponent<CameraController>();
            Set(s.CameraController, "_camera", s.Camera);
            // The mobile and landscape settings get the same curves from CameraSettings.
            CameraSettings(Get(s.CameraController, "_mobileCameraSettings"));
            CameraSettings(Get(s.CameraController, "_landscapeCameraSettings"));
            var notifier = Make<CameraNotifier>("CameraNotifier");

            s.Player = Make<Player>("Player");
            s.Player.transform.position = Player.StartingPosition;
            Set(s.Player, "_upCurve", Curve(0f, 0f, 0.1f, 0.5f, 0.2f, 0f));
            Set(s.Player, "_forwardCurve", Curve(0f, 0f, 0.2f, 1f));
            Set(s.Player, "_blinkCurve", Curve(0f, 0f, 1f, 1f));
            Set(s.Player, "_animalParent", Child<Transform>("Animal", s.Player.transform));
            Set(s.Player, "_powerupModelParent", Child<Transform>("PowerupModel", s.Player.transform));
            // The general animator goes on the Player object itself, while the death helicopter
            // camera gets its own object.
            Set(s.Player, "_generalCharacterAnimator", s.Player.gameObject.AddComponent<Animator>());
            Set(s.Player, "_camDeathHeli", Make<Animator>("CamDeathHeli"));
            Set(s.Player, "_playerMaterial", Load<Material>("Materials/Player"));
            Set(s.Player, "_jumpSound", Clip("Jump"));
            Set(s.Player, "_dieSound", Clip("Die"));

            // footprints in the snow, left on each tile in winter
            var footprints = Load<ParticleSystem>("Particles/Footprints");
            // One footprint particle system serves all four kinds of feet; Wire takes field name
            // and value pairs in turn.
            var footsteps = Wire(Make<PlayerFootsteps>("PlayerFootsteps"), "_oneFootSystem", footprints, "_twoFeetSystem", footprints,
                "_fourFeetSystem", footprints, "_specialFeetSystem", footprints);

            s.RescueRingMarker = Make<RescueRingMarker>("RescueRingMarker");
            Set(s.RescueRingMarker, "_renderer", s.RescueRingMarker.gameObject.AddComponent<MeshRenderer>());
            Set(s.RescueRingMarker, "_destroyParticles", Child<ParticleSystem>("DestroyParticles", s.RescueRingMarker.transform));
            Set(s.RescueRingMarker, "_waterSplashParticles", Child<ParticleSystem>("WaterSplash", s.RescueRingMarker.transform));
            Set(s.RescueRingMarker, "_showScaleCurve", Curve(0f, 0f, 1f, 1f));
            Set(s.RescueRingMarker, "_waterSplashSound", Clip("Splash"));
            Set(s.RescueRingMarker, "_inflateSplashSound", Clip("Inflate"));

            // StandaloneInputModule lets the EventSystem turn pointer input into UI events for the
            // canvas's buttons.
            s.EventSystem = Make<EventSystem>("EventSystem");
            s.EventSystem.gameObject.AddComponent<StandaloneInputModule>();

            // The order of these two calls matters: BuildRunEnd reads the canvas and the menus
            // that BuildUi makes.
            BuildUi(s);
            BuildRunEnd(s);

            // notifier and footsteps are kept only in locals, so this call is the only thing that
            // switches them on; the powerup parts are not listed because BuildPowerups activates
            // them itself.
            Activate(s.MapManager, s.ScoreManager, s.CoinSpawner, s.PowerupManager, s.GraphicsManager,
                s.ParticleManager, s.FriendScoreSpawner, s.TutorialManager, s.Camera, notifier, s.Player, footsteps,
                s.RescueRingMarker, s.EventSystem, s.Canvas);
            // Switched off only after the canvas has been activated, so they have already been
            // through activation once.
            s.DeathMenu.gameObject.SetActive(false);
            s.EndgameMenu.gameObject.SetActive(false);
            // MapManager.Parameters is read only after MapManager is activated; the skip panel
            // stays on for level 0 and is off for every other level.
            s.SkipCutcenePanel.gameObject.SetActive(s.MapManager.Parameters.LevelNumber == 0);
            BuildPowerups(s);
        }

        static void BuildUi(GameScene s)
        {
            s.Canvas = Make<Canvas>("Canvas", ui: true);
            var root = s.Canvas.transform;

            s.CoinCounter = Ui<CoinCounter>("CoinCounter", root);
            s.CoinText = Ui<Text>("CoinText", s.CoinCounter.transform);
            Set(s.CoinCounter, "_text", s.CoinText);
            Set(s.CoinCounter, "_levelOnly", true);

            s.PowerupUI = Ui<PowerupUI>("PowerupUI", root);
            Set(s.PowerupUI, "_progressBar", Ui<Image>("PowerupBar", s.PowerupUI.transform));

            s.AdManager = Ui<AdManager>("AdManager", root);
            Set(s.AdManager, "_panel", Ui<Image>("AdPanel", s.AdManager.transform).gameObject);
            // The ad text is fetched back through the panel field and made its child, so it hides
            // with the panel, which is switched off on the next line.
            Set(s.AdManager, "_text", Ui<Text>("AdText", Get<GameObject>(s.AdManager, "_panel").transform));
            Get<GameObject>(s.AdManager, "_panel").SetActive(false);

            var c = s.ContinueMenu = Ui<ContinueMenu>("ContinueMenu", root);
            c.gameObject.AddComponent<CanvasGroup>();
            c.gameObject.AddComponent<Animator>(); // on the menu itself: its Awake looks for it after switching the menu off
            Set(c, "_continueTime", 5f);
            Set(c, "_clockImage", Ui<Image>("Clock", c.transform));
            Set(c, "_distanceBar", Ui<Image>("DistanceBar", c.transform));
            Set(c, "_distanceBarParent", Ui<LayoutElement>("DistanceBarParent", c.transform));
            Set(c, "_distanceBarChest", Ui<RectTransform>("DistanceBarChest", c.transform));
            Set(c, "_distanceBarPlayer", Ui<RectTransform>("DistanceBarPlayer", c.transform));
            // _skipButtons is an array holding one button.
            Set(c, "_skipButtons", new[] { Button("SkipButton", c.transform) });
            Set(c, "_continueButton", Button("ContinueButton", c.transform));
            Set(c, "_lifeCostText", Ui<Text>("LifeCost", c.transform));
            Set(c, "_continuePanel", Ui<RectTransform>("ContinuePanel", c.transform).gameObject);
            Set(c, "_useCoinsPanel", Ui<RectTransform>("UseCoinsPanel", c.transform).gameObject);
            Set(c, "_useMoneyPanel", Ui<RectTransform>("UseMoneyPanel", c.transform).gameObject);
            // The coin and money purchase buttons are made inside their own panels, so they show
            // and hide with those panels; the close button also sits in the coin panel.
            Set(c, "_buyLifesCoinsButton", Button("BuyLifesCoinsButton", Get<GameObject>(c, "_useCoinsPanel").transform));
            Set(c, "_buyLifesMoneyButton", Button("BuyLifesMoneyButton", Get<GameObject>(c, "_useMoneyPanel").transform));
            Set(c, "_coinsCostText", Ui<Text>("CoinsCost", c.transform));
            Set(c, "_totalCoins", Ui<Text>("TotalCoins", c.transform));
            Set(c, "_coinsAmountBuyText", Ui<Text>("CoinsAmountBuy", c.transform));
            Set(c, "_moneyCostText", Ui<Text>("MoneyCost", c.transform));
            Set(c, "_plusLifesAmount", Ui<Text>("PlusLifes", c.transform));
            Set(c, "_moneyPackImage", Ui<Image>("MoneyPack", c.transform));
            Set(c, "_closeButton", Button("CloseButton", Get<GameObject>(c, "_useCoinsPanel").transform));
            Set(c, "_lifePackTitle", Ui<Text>("LifePackTitle", c.transform));
            Set(c, "_coinPackTitle", Ui<Text>("CoinPackTitle", c.transform));

            var r = s.ResultsMenu = Ui<ResultsMenu>("ResultsMenu", root);
            r.gameObject.AddComponent<CanvasGroup>();
            Set(r, "_coinsText", Ui<Text>("Coins", r.transform));
            // Only the GameObjects of these holders are stored; the Animator, RectTransform or
            // CanvasGroup requested with them just sets what the object is created with.
            Set(r, "_coinsParent", Ui<Animator>("CoinsParent", r.transform).gameObject);
            Set(r, "_wonTextHolder", Ui<RectTransform>("WonTextHolder", r.transform).gameObject);
            Set(r, "_wonText", Ui<Text>("WonText", r.transform));
            Set(r, "_lostTextHolder", Ui<RectTransform>("LostTextHolder", r.transform).gameObject);
            var boxParent = Ui<CanvasGroup>("RewardBoxParent", r.transform);
            Set(r, "_rewardBoxParent", boxParent.gameObject);
            // The reward box is an Image with a Button added on the same object, so taps on the
            // image reach the button.
            var boxImage = Ui<Image>("RewardBoxButton", boxParent.transform);
            boxImage.gameObject.AddComponent<Button>();
            Set(r, "_rewardBoxImage", boxImage);
            Set(r, "_rewardBoxNameText", Ui<Text>("RewardBoxName", boxParent.transform));
            // Made under the canvas root, not inside the results menu, so it does not move or hide
            // with that menu; BuildRunEnd fetches it back to wire the pause menu.
            Set(r, "_pauseButton", Button("PauseButton", root).gameObject);
            Set(r, "_showAdButton", Ui<CanvasGroup>("ShowAdButton", r.transform).gameObject);
            Set(r, "_scoreText", Ui<Text>("Score", r.transform));
            Set(r, "_scoreBarSteps", Ui<Image>("ScoreBarSteps", r.transform));
            Set(r, "_scoreBarHighscore", Ui<Image>("ScoreBarHighscore", r.transform));
            Set(r, "_stepsText", Ui<Text>("StepsText", r.transform).gameObject);
            Set(r, "_newHighscoreText", Ui<Text>("NewHighscore", r.transform).gameObject);
            Set(r, "_resultsBG", Ui<Image>("ResultsBG", r.transform).gameObject);
            // The continue button's text is made inside the reward box group, not at the results
            // menu's top level.
            Set(r, "_continueButtonText", Ui<Text>("ContinueButtonText", boxParent.transform));
            Set(r, "_levelText", Ui<Text>("Level", r.transform));
            Set(r, "_levelWonSound", Clip("LevelWon"));
            Set(r, "_openSound", Clip("BoxOpen"));
            Set(r, "_doubleCoinsButton", Button("DoubleCoinsButton", Get<GameObject>(r, "_showAdButton").transform));
            // AdManager was made earlier in BuildUi, so its ShowAd can be hooked up here.
            Get<Button>(r, "_doubleCoinsButton").onClick.AddListener(s.AdManager.ShowAd); // the button itself plays the ad
            Set(r, "_doubleCoinsParticles", Ui<ParticleSystem>("DoubleCoinsParticles", r.transform));
            Set(r, "_winParticle", Ui<ParticleSystem>("WinParticles", r.transform));
            Set(r, "_fireworksParticle", Ui<ParticleSystem>("Fireworks", r.transform));
            Set(r, "_boxParticle", Ui<ParticleSystem>("BoxParticles", r.transform));

            // the results' lost and won parts register on load and stay hidden until the results show them
            s.DeathMenu = Ui<DeathMenu>("DeathMenu", root);
            // ShowHints is added onto the death menu itself, and its text is a child of that menu.
            Set(s.DeathMenu, "_stepsLeftText", Ui<Text>("StepsLeft", s.DeathMenu.transform));
            Set(s.DeathMenu.gameObject.AddComponent<ShowHints>(), "_text", Ui<Text>("Hint", s.DeathMenu.transform));
            s.EndgameMenu = Ui<EndgameMenu>("EndgameMenu", root);
            Set(s.EndgameMenu, "_levelText", Ui<Text>("EndLevel", s.EndgameMenu.transform));
            Set(s.EndgameMenu, "_newLevelUnlocked", Ui<Text>("NewLevelUnlocked", s.EndgameMenu.transform).gameObject);

            // popups show above everything else
            s.PopupManager = Ui<PopupManager>("PopupManager", root);
            var popup = Ui<Image>("PopupWindow", s.PopupManager.transform);
            Set(s.PopupManager, "_popupWindowObject", popup.gameObject);
            Set(s.PopupManager, "_popupText", Ui<Text>("PopupText", popup.transform));
            // The icons field gets an empty array, not null.
            Set(s.PopupManager, "_icons", new Image[0]);
            Set(s.PopupManager, "_okButton", Button("PopupOkButton", popup.transform));
            Set(s.PopupManager, "_popupAudio", Clip("Popup"));
            var passive = Ui<Image>("PassiveWindow", s.PopupManager.transform);
            Set(s.PopupManager, "_passiveWindowObject", passive.gameObject);
            Set(s.PopupManager, "_passiveWindowText", Ui<Text>("PassiveText", passive.transform));
            // Both windows start hidden; their GameObjects are switched off, not the manager's.
            popup.gameObject.SetActive(false);
            passive.gameObject.SetActive(false);
        }

        // --- the end of a run and the level's frame: pause, the back button, the intro's skip panel ---
        // The pause button opens the pause menu (its menu button goes back to the menu, as the back key does when
        // paused); the skip panel is up while level 0 plays its intro (CutsceneManager hides it). Level 0 hides the
        // coin and life counters (TutorialManager). The continue screen's distance bar gets its width. Popups stay on top;
        // the pause and skip buttons sit in the top corners, the menus' buttons side by side, so that each can be pressed.
        static void BuildRunEnd(GameScene s)
        {
            var root = s.Canvas.transform;
            var p = s.PauseMenu = Ui<_WildCity.Menu.PauseMenu>("PauseMenu", root);
            p.gameObject.AddComponent<CanvasGroup>();
            var menuButton = Button("MenuButton", p.transform);
            // The MenuLoadScene sits on the button itself, and the listener loads the menu scene
            // through it.
            var loader = menuButton.gameObject.AddComponent<MenuLoadScene>();
            menuButton.onClick.AddListener(() => loader.LoadScene(MapManager.MenuSceneName));
            Set(p, "_menuButton", menuButton.gameObject);
            // Resume only calls Hide on the pause menu.
            Button("ResumeButton", p.transform).onClick.AddListener(p.Hide);
            var pauseButton = Get<GameObject>(s.ResultsMenu, "_pauseButton");
            // The marker, the tutorial's reference and the Show listener all go on the one pause
            // button that ResultsMenu got in BuildUi.
            pauseButton.AddComponent<PauseButtonMarker>();
            Set(s.TutorialManager, "_pauseButton", pauseButton);
            pauseButton.GetComponent<Button>().onClick.AddListener(p.Show);
            ((RectTransform)pauseButton.transform).anchoredPosition = new Vector2(440f, 860f);
            // Switched on here because it is not in Build's Activate list.
            Make<AndroidBackButtonHandler>("BackButtonHandler").gameObject.SetActive(true);

            s.SkipCutcenePanel = Ui<SkipCutcenePanel>("SkipCutscenePanel", root);
            var skip = Button("SkipCutsceneButton", s.SkipCutcenePanel.transform);
            ((RectTransform)skip.transform).anchoredPosition = new Vector2(-440f, 860f);
            Set(s.SkipCutcenePanel, "_skipButton", skip);

            Set(s.TutorialManager, "_coinsParent", s.CoinCounter.gameObject);
            // The lives parent is an empty holder made only so the tutorial has an object to
            // switch.
            Set(s.TutorialManager, "_lifesParent", Ui<RectTransform>("LifesParent", root).gameObject);
            // the powerup button and its mask, shown by nothing in this version of the game
            var powerupButton = Ui<PowerupButton>("PowerupButton", root);
            powerupButton.gameObject.SetActive(false);
            Wire(powerupButton, "_icon", Ui<Image>("Icon", powerupButton.transform), "_countdownImage", Ui<Image>("Countdown", powerupButton.transform),
                "_button", Button("Button", powerupButton.transform), "_levelText", Ui<Text>("LevelText", powerupButton.transform),
                "_levelParent", Ui<RectTransform>("LevelParent", powerupButton.transform).gameObject);
            var mask = Ui<Image>("PowerupButtonMask", root).gameObject;
            mask.SetActive(false);
            Wire(s.TutorialManager, "_powerupButton", powerupButton, "_powerupButtonMask", mask);
            // Sets the distance bar's parent to a preferred width of 500 through its
            // LayoutElement.
            Get<LayoutElement>(s.ContinueMenu, "_distanceBarParent").preferredWidth = 500f;
            // Later siblings draw above earlier ones and are hit first by UI raycasts, so moving
            // the popups last puts them above the pause menu, the skip panel and the rest built
            // after BuildUi.
            s.PopupManager.transform.SetAsLastSibling();
            // Buttons of each menu, inactive ones included, are spread in one row 130 apart from x
            // = -450 at y = -350. The continue menu's five buttons land at -450, -320, -190, -60
            // and 70, and the pause menu's two at -450 and -320. A button made inside a sub-panel
            // is placed relative to that panel.
            foreach (var menu in new Component[] { s.ContinueMenu, s.ResultsMenu, p })
            {
                var buttons = menu.GetComponentsInChildren<Button>(true);
                for (int i = 0; i < buttons.Length; i++)
                    ((RectTransform)buttons[i].transform).anchoredPosition = new Vector2(-450f + 130f * i, -350f);
            }
        }

        /// <summary>
        /// Three curves on one camera settings object, set by field name on the instance Get
        /// returns.
        /// </summary>
        static void CameraSettings(object settings)
        {
            Set(settings, "RotationEasingCurve", Curve(0f, 0f, 1f, 1f));
            Set(settings, "HorizontalScrollSpeedCurve", Curve(0f, 0f, 4f, 4f));
            Set(settings, "ScrollSpeedCurve", Curve(0f, 0f, 6f, 6f));
        }

        // --- wiring helpers ---

        // An active child (its root is still inactive while the scene is wired); Ui gives it a RectTransform.
        static T Child<T>(string name, Transform parent) where T : Component
        {
            // GetComponent comes first because a new object already has a Transform, and a Ui
            // object a RectTransform, which AddComponent cannot add a second time;
            // Child<Transform> and Ui<RectTransform> rely on this.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static T Ui<T>(string name, Transform parent) where T : Component
        {
            // Made with a RectTransform from the start, so it lays out as UI under the canvas.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static Button Button(string name, Transform parent)
        {
            // A button is an Image with a Button on the same object, so the image is what taps and
            // raycasts hit.
            var image = Ui<Image>(name, parent);
            return image.gameObject.AddComponent<Button>();
        }

        static T Load<T>(string path) where T : UnityEngine.Object
        {
            var asset = Resources.Load<T>(path);
            // A missing asset stops the build with its type and path in the message, instead of
            // leaving a null reference behind.
            if (asset == null) throw new InvalidOperationException("No " + typeof(T).Name + " asset at Resources/" + path);
            return asset;
        }
    }
}
