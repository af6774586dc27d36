/*
 * Builds the "Menu" scene in code into one MenuScene instance: an EventSystem with the custom
 * touch module, a canvas holding the inactive menu and popup roots, and a separate inactive
 * managers object. Build calls the part builders in a fixed order because later parts read fields
 * that earlier ones set: BuildManagers uses the tabs, slots, chests and popups, and BuildSocial
 * needs the Facebook handler and the settings popup. After that Build wires MainMenuController and
 * StartGameButton and switches the roots on. Node, Graphic, Btn, Add, Popup and Panel make
 * positioned RectTransform objects, and Fill gives each still empty serialized engine reference a
 * placeholder. _panels gathers the hidden panels that MainMenuController gets as swipe blockers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Rewards;
using _WildCity.Scripts.UI;
using _WildCity.UI;
using THUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static WildCity.Host.Wiring;
using Object = UnityEngine.Object;

namespace WildCity.Host
{
    // The scene "Menu" as the Unity scene holds it: the main menu (tabs shop, collection, run, map, leaderboard) on an
    // overlay canvas (1080 x 1920, positions from the parent's centre), its popups above it, the EventSystem with the
    // game's touch module and the menu's managers. The parts are built inactive, wired, then switched on in the order
    // their Awake needs (popups, managers, menu). What tests and further builders use is kept in the named fields.
    public partial class MenuScene
    {
        /// <summary>
        /// The reference layout size; the x, y, w and h passed to Node are in these units, measured
        /// from the parent's centre.
        /// </summary>
        public const float W = 1080, H = 1920;

        /// <summary>
        /// Set by the registered builder just before Build runs, so it points to the instance while
        /// it is still being built.
        /// </summary>
        public static MenuScene Current { get; private set; }

        public CustomTouchInputModule Input;
        public GameObject Menu, Popups, Managers;
        public MainMenuController MainMenu;
        /// <summary>
        /// Index order is shop, collection, run, map, leaderboard; index 2 is the run tab, which
        /// holds the start button and the slots.
        /// </summary>
        public MenuTab[] Tabs = new MenuTab[5];
        public MenuTabButton[] TabButtons = new MenuTabButton[5];
        public TutorialManager Tutorial;
        public FacebookHandler Facebook;
        public StartGameButton StartButton;
        /// <summary>
        /// The four reward box slots on the run tab, each holding its own index.
        /// </summary>
        public RewardBoxButton[] Slots = new RewardBoxButton[4];
        public FreeLifeButton FreeLife;
        public Text LivesText;
        public Button SettingsButton, PowerupInfoButton;
        public ScrollRect MapScroll;
        public LevelSelectionMenu LevelSelection;
        public GameObject FreeChestParent, DiamondChestParent;
        public FreeBoxUI FreeBox;
        public PowerupBoxUI PowerupBox;
        public RewardBoxPopup RewardBoxPopup;
        public PlayAnywayPopup PlayAnyway;
        public NoFundsPopup NoFunds;
        public AnimalInfoPopup AnimalInfo;
        public QuitAppPopup QuitApp;
        public CreditsMenu Credits;
        public SettingsPopupscript Settings;
        public AnimalSleepingPopup SleepingPopup;
        public RewardBoxOpenDisplay BoxOpenDisplay;
        public TooltipManager Tooltip;
        public NotificationsManager Notifications;
        public PopupManager PopupWindow;
        public LoadingManager Loading;

        /// <summary>
        /// _main holds the tab holder (its first child) and the navigation bar; _leaderboard is the
        /// leaderboard tab's panel, later given to FacebookHandler.
        /// </summary>
        GameObject _main, _nav, _leaderboard;
        CanvasGroup _shopBoxes, _starterPack;
        Graphic _animalTouch;
        /// <summary>
        /// Every panel made through Panel plus the credits and language panels; handed to
        /// MainMenuController as the panels that block swiping.
        /// </summary>
        readonly List<GameObject> _panels = new List<GameObject>();

        public static void Register()
        {
            EngineLoop.RegisterScene("Menu", () => (Current = new MenuScene()).Build());
        }

        void Build()
        {
            var es = new GameObject("EventSystem");
            es.AddComponent<EventSystem>();
            Input = es.AddComponent<CustomTouchInputModule>();
            var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>().transform;
            // Menu and Popups start inactive, so their components do not wake until Build switches
            // them on at its end.
            Menu = Node("MenuParent", canvas, 0, 0, W, H, false);
            Popups = Node("Popups", canvas, 0, 0, W, H, false);
            Managers = new GameObject("Managers");
            // Managers has no RectTransform because it holds no UI, and it stays inactive until
            // Build turns it on.
            Managers.SetActive(false);

            BuildMenu();
            BuildPopups();
            BuildManagers();
            BuildSocial();
            // _tabHolder is _main's first child, the Tabs node that BuildMenu makes first; icons
            // are white normally and yellow when active.
            MainMenu = Wire(_main.AddComponent<MainMenuController>(), "_menuTabs", Tabs.ToList(), "_menuTabButton", TabButtons.ToList(),
                "_startButton", StartButton.gameObject, "_childTransform", _nav.transform, "_tabHolder", _main.transform.GetChild(0),
                "_normalIconColor", new Color(1f, 1f, 1f, 1f), "_activeIconColor", Color.yellow,
                "_popupPanelsBlockingSwipe", _panels.ToArray(), "_animalTouchGraphic", _animalTouch);
            // The play-anyway panel and text are read back from the popup, so BuildPopups must
            // already have run.
            Wire(StartButton, "_mainMenuTab", Tabs[2].gameObject, "_MenuNavigation", _nav, "_playAnywayPopup", Get(PlayAnyway, "_panel"),
                "_playAnywayReasonText", Get(PlayAnyway, "_text"));
            BuildCollectionShopAndSlotMachine();
            // the popup window in front of the panels it speaks over; the no-funds popup in front of the popups and the slot machine that open it
            PopupWindow.transform.SetAsLastSibling();
            NoFunds.transform.SetAsLastSibling();

            Popups.SetActive(true);
            Managers.SetActive(true);
            // FacebookHandler's object is a separate inactive root, not under Managers, so it is
            // switched on by itself once the rest is wired.
            Facebook.gameObject.SetActive(true);
            Menu.SetActive(true);
        }

        // --- the main menu: tabs side by side, the navigation bar below ---
        void BuildMenu()
        {
            // The mask is added disabled; MenuParent gets it along with an object that carries the
            // background music AudioSource.
            var rectMask = Menu.AddComponent<RectMask2D>();
            rectMask.enabled = false;
            Wire(Menu.AddComponent<MenuParent>(), "_rectMask", rectMask, "_bgMusic", Add<AudioSource>("BgMusic", Menu.transform).gameObject);
            _main = Node("MainMenu", Menu.transform, 0, 0, W, H);
            var holder = Node("Tabs", _main.transform, 0, 0, W, H);
            _nav = Node("NavigationBar", _main.transform, 0, -860, W, 200);
            var group = _nav.AddComponent<ToggleGroup>();
            string[] names = { "Shop", "Collection", "Run", "Map", "Leaderboard" };
            // The nav buttons sit 216 apart from x = -432, giving -432, -216, 0, 216 and 432,
            // which centres five 200-wide buttons across the 1080 width.
            for (int i = 0; i < 5; i++)
            {
                // Each tab is 1720 high centred 100 up, so it spans -760 to 960 and meets the top
                // of the bar, which spans -960 to -760 (centre -860, height 200).
                Tabs[i] = Node(names[i] + "Tab", holder.transform, 0, 100, W, 1720).AddComponent<MenuTab>();
                var b = TabButtons[i] = Node("Nav" + names[i], _nav.transform, -432 + 216 * i, 0, 200, 200).AddComponent<MenuTabButton>();
                b.gameObject.AddComponent<Image>();
                b.Toggle = b.gameObject.AddComponent<Toggle>();
                // Only the run tab's toggle starts on; the shared ToggleGroup keeps at most one
                // on.
                b.Toggle.isOn = i == MainMenuController.MENU_TAB_RUN;
                b.Toggle.group = group;
                b.gameObject.AddComponent<LayoutElement>();
                b.Icon = Graphic<Image>("Icon", b.transform, 0, 20, 100, 100);
                b.IconRectTransform = b.Icon.rectTransform;
                b.Text = Graphic<Text>("Label", b.transform, 0, -60, 200, 50);
            }
            BuildRunTab(Tabs[2].transform);
            BuildMapTab(Tabs[3].transform);
            _leaderboard = Node("LeaderboardPanel", Tabs[4].transform, 0, 0, 1000, 1400);
            var shop = Scroll("ShopScroll", Tabs[0].transform);
            // The chests and the starter pack are stacked in the shop content at 0 and 600 from
            // its centre.
            _shopBoxes = Node("Chests", shop.content, 0, 0, 1000, 600).AddComponent<CanvasGroup>();
            _starterPack = Node("StarterPack", shop.content, 0, 600, 1000, 400).AddComponent<CanvasGroup>();
            // The scroller's result is not kept: Wire sets the named fields, Fill makes
            // placeholders for the rest inside the content, and the scroller is reached only
            // through its object.
            Fill(Wire(shop.gameObject.AddComponent<ShopScroller>(), "_scrollRect", shop, "_chestHolder", _shopBoxes.transform), shop.content);
            var collection = Scroll("CollectionScroll", Tabs[1].transform);
            Fill(Wire(collection.gameObject.AddComponent<CollectionScroller>(), "_scrollRect", collection), collection.content);
        }

        // A tab's scroll view, hanging from the tab's top (its pivot, from which the tutorials scroll to their targets).
        static ScrollRect Scroll(string name, Transform tab)
        {
            // Centred at 860 with height 1720; with the pivot at the top, the anchored 860 marks
            // the top edge, so the view runs from 860 down to -860 and fills the tab.
            var scroll = Graphic<Image>(name, tab, 0, 860, W, 1720).gameObject.AddComponent<ScrollRect>();
            ((RectTransform)scroll.transform).pivot = new Vector2(0.5f, 1f);
            scroll.horizontal = false;
            // The content is 3000 high, taller than the 1720 view, so it has room to scroll; only
            // vertical scrolling is on.
            scroll.content = (RectTransform)Node("Content", scroll.transform, 0, 0, W, 3000).transform;
            return scroll;
        }

        void BuildRunTab(Transform tab)
        {
            StartButton = Btn(tab, "StartButton", 0, -300).gameObject.AddComponent<StartGameButton>();
            // The touch graphic is 600 square and centred at 250, like the model node, and is
            // later given to MainMenuController as _animalTouchGraphic.
            _animalTouch = Graphic<NonDrawingGraphic>("AnimalTouch", tab, 0, 250, 600, 600);
            var model = Node("AnimalModel", tab, 0, 250).transform;
            Wire(model.gameObject.AddComponent<PlayerAnimalMenuModelLoader>(), "_modelParent", model);
            Wire(model.gameObject.AddComponent<MenuRotateAnimal>(), "_target", model);
            // Slots sit 260 apart from x = -390, giving -390, -130, 130 and 390, all at y = -560;
            // each keeps its index in _index.
            for (int i = 0; i < 4; i++)
            {
                var slot = Btn(tab, "RewardBoxSlot" + i, -390 + 260 * i, -560);
                var box = Graphic<Image>("BoxImage", slot.transform, 0, 0, 200, 200);
                box.gameObject.AddComponent<Animator>();
                Slots[i] = Fill(Wire(slot.gameObject.AddComponent<RewardBoxButton>(), "_index", i, "_image_boxSprite", box,
                    "_background", slot.gameObject.AddComponent<CanvasGroup>()), slot.transform);
            }

            var top = Node("TopBar", tab, 0, 760, W, 200).transform;
            LivesText = Graphic<Text>("Lives", top, 200, 0, 150, 100);
            Wire(LivesText.gameObject.AddComponent<LifeDisplay>(), "_animator", LivesText.gameObject.AddComponent<Animator>());
            // This THButton becomes FreeLifeButton's _button, and its click calls OnButtonClick.
            var freeLife = Btn<THButton>(top, "FreeLifeButton", 400, 0);
            FreeLife = Fill(Wire(freeLife.gameObject.AddComponent<FreeLifeButton>(), "_button", freeLife), freeLife.transform);
            freeLife.onClick.AddListener(FreeLife.OnButtonClick);
            SettingsButton = Btn(top, "SettingsButton", -430, 0);
            PowerupInfoButton = Btn(tab, "PowerupInfoButton", 430, -300);
            Wire(PowerupInfoButton.gameObject.AddComponent<ShowTooltipOnClick>(), "_key", "Tooltip.PowerupInfoMain",
                "_tooltipPositionObject", PowerupInfoButton.transform, "_pivot", new Vector2(1f, 0f));
        }

        void BuildMapTab(Transform tab)
        {
            MapScroll = Graphic<Image>("MapScroll", tab, 0, 0, W, 1720).gameObject.AddComponent<ScrollRect>();
            MapScroll.horizontal = false;
            // The content is anchored along the bottom at full width, so the map is measured
            // upward from the bottom.
            MapScroll.content = BottomUp("LevelSelection", MapScroll.transform, 1f);
            // Each biome loads its own street and decoration prefab, named with the biome
            // appended, and gets transitions to all three biomes, itself included, all using that
            // one street prefab. Resources.Load gives null for a missing prefab rather than
            // throwing.
            LevelSelectionMenu.EnvironmentSettingParts Parts(BiomeType biome)
            {
                var street = Resources.Load<RectTransform>("Menu/MapStreet" + biome);
                return new LevelSelectionMenu.EnvironmentSettingParts
                {
                    biomeType = biome,
                    decorationPrefabs = new[] { Resources.Load<RectTransform>("Menu/MapDecoration" + biome) },
                    transitions = new[] { BiomeType.City, BiomeType.Park, BiomeType.Skyscrapers }
                        .Select(t => new LevelSelectionMenu.EnvironmentSettingParts.BiomeTransition { targetBiomeType = t, streetPiecePrefab = street }).ToArray()
                };
            }
            LevelSelection = MapScroll.content.gameObject.AddComponent<LevelSelectionMenu>();
            LevelSelection.environmentSettingParts = new[] { Parts(BiomeType.City), Parts(BiomeType.Park), Parts(BiomeType.Skyscrapers) };
            var c = MapScroll.content;
            // The four layer containers are zero-width points at the content's bottom centre
            // (fraction 0).
            Wire(LevelSelection, "_backgroundContainer", BottomUp("Backgrounds", c, 0f), "_streetContainer", BottomUp("Streets", c, 0f),
                "_footstepsContainer", BottomUp("Footsteps", c, 0f), "_buttonContainer", BottomUp("Buttons", c, 0f),
                "_buttonPrefab", Resources.Load<LevelSelectionButton>("Menu/LevelSelectionButton"),
                "_footstepsPrefab", Resources.Load<RectTransform>("Menu/Footsteps"),
                "_backgroundChunkPrefab", Resources.Load<LevelSelectionBackgroundChunk>("Menu/LevelSelectionBackgroundChunk"),
                "_streetChunkPrefab", Resources.Load<LevelSelectionStreetChunk>("Menu/LevelSelectionStreetChunk"));

            // The free chest sits at the right (350) and the diamond chest at the left (-350),
            // both 650 up near the top of the tab.
            FreeChestParent = Node("FreeChest", tab, 350, 650, 220, 220);
            var free = Btn<THButton>(FreeChestParent.transform, "FreeBoxButton", 0, 0);
            // Keyframes 1, 1.05 and 1 at times 0, 1 and 2: the scale multiplier rises by 5% and
            // returns.
            var pulsating = Wire(free.gameObject.AddComponent<Pulsating>(), "_scaleMultiplier", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1.05f), new Keyframe(2f, 1f)));
            FreeBox = Fill(Wire(free.gameObject.AddComponent<FreeBoxUI>(), "_button", free, "_pulsating", pulsating), free.transform);
            DiamondChestParent = Node("DiamondChest", tab, -350, 650, 220, 220);
            var box = Btn(DiamondChestParent.transform, "PowerupBoxButton", 0, 0);
            PowerupBox = Fill(Wire(box.gameObject.AddComponent<PowerupBoxUI>(), "_button", box), box.transform);
        }

        // The map's content and layers: as wide as their parent (fraction 1) or a point (0), measured from its bottom.
        static RectTransform BottomUp(string name, Transform parent, float width)
        {
            // Worked: width 1 gives anchors from 0 to 1, so with a zero size delta the rect is
            // exactly the parent's width; width 0 puts both anchors at 0.5, a zero-size point at
            // the bottom centre. The height is zero in both cases, because both anchors have y 0.
            var rt = (RectTransform)Node(name, parent, 0, 0, 0, 0).transform;
            rt.anchorMin = new Vector2(0.5f - width / 2, 0f);
            rt.anchorMax = new Vector2(0.5f + width / 2, 0f);
            rt.pivot = new Vector2(0.5f, 0f);
            rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        // --- popups, above the menu (later in the hierarchy) ---
        void BuildPopups()
        {
            // Each lambda gets the popup's hidden panel and returns field name and value pairs for
            // Wire, so the buttons are made inside that panel.
            RewardBoxPopup = Popup<RewardBoxPopup>(p => new object[] { "_startUnlockButton", Btn(p, "StartUnlock", -250, -300),
                "_openNowButton", Btn(p, "OpenNow", 250, -300), "_buyButton", Btn(p, "Buy", 0, -450) });
            PlayAnyway = Popup<PlayAnywayPopup>(p => new object[] { "_playButton", Btn(p, "PlayAnyway", -250, -300), "_alternativeButton", Btn(p, "Alternative", 250, -300) });
            NoFunds = Popup<NoFundsPopup>(p => new object[] { "_shopButton", Btn(p, "ToShop", 0, -300) });
            Popup<BuyItemPopup>(p => new object[] { "_buyButton", Btn(p, "BuyItem", 0, -300), "_closeButton", Btn(p, "Close", 400, 550) });
            AnimalInfo = Popup<AnimalInfoPopup>(p => new object[] { "_levelUpButton", Btn(p, "LevelUp", -250, -400), "_runButton", Btn(p, "Run", 250, -400) });
            Popup<PowerupInfoPopup>(p => new object[] { "_levelUpButton", Btn(p, "LevelUp", 0, -400) });
            // The lambda captures the settings panel here, so the credits button, volume slider
            // and language button can be added to it after Popup returns.
            Transform settings = null;
            Settings = Popup<SettingsPopupscript>(p =>
            {
                settings = p;
                return new object[] { "_soundToggle", Btn<Toggle>(p, "Sound", 300, 300), "_musicToggle", Btn<Toggle>(p, "Music", 300, 150),
                    "_notificationsToggle", Btn<Toggle>(p, "Notifications", 300, 0), "_shadowsToggle", Btn<Toggle>(p, "Shadows", 300, -150),
                    "_closeButton", Btn(p, "Close", 400, 550) };
            });
            // Settings is assigned only after Popup returns, so this listener has to come after
            // that.
            SettingsButton.onClick.AddListener(Settings.Show);
            var creditsButton = Btn(settings, "Credits", 0, -400);
            Btn<Slider>(settings, "VolumeSlider", -250, 300).gameObject.AddComponent<VolumeSlider>();
            BuildLanguages(settings);
            GameObject panel;

            // Credits is not made through Popup: its panel is a full-screen image rather than a
            // 1000 x 1400 Panel and has no separate background, so the panel is added to _panels
            // by hand.
            Credits = Add<CreditsMenu>("Credits", Popups.transform, W, H);
            panel = Graphic<Image>("Panel", Credits.transform, 0, 0, W, H).gameObject;
            panel.SetActive(false);
            _panels.Add(panel);
            Wire(Credits, "_panel", panel, "_closeButton", Btn(panel.transform, "Close", 400, 800),
                "_creditsText", Label(panel.transform, "CreditsText").rectTransform, "_scrollSpeed", 100f);
            creditsButton.onClick.AddListener(Credits.Show);

            SleepingPopup = Add<AnimalSleepingPopup>("AnimalSleepingPopup", Popups.transform, W, H);
            // The sleeping popup's references are public fields set directly; its background's
            // raycasts are turned off by hand, as Bg does for the other popups.
            SleepingPopup.Background = Graphic<NonDrawingGraphic>("Bg", SleepingPopup.transform, 0, 0, W, H);
            SleepingPopup.Background.raycastTarget = false;
            SleepingPopup.Panel = Panel(SleepingPopup.transform);
            SleepingPopup.AnimalIcon = Graphic<Image>("Animal", SleepingPopup.Panel, 0, 300, 300, 300);
            SleepingPopup.FreeRefreshButton = Btn(SleepingPopup.Panel, "FreeRefresh", -250, -300);
            SleepingPopup.FullRefreshButton = Btn(SleepingPopup.Panel, "FullRefresh", 250, -300);
            SleepingPopup.FreeRefreshButton.onClick.AddListener(SleepingPopup.DoFreeRefresh);
            SleepingPopup.FullRefreshButton.onClick.AddListener(SleepingPopup.DoFullRefresh);
            Btn(SleepingPopup.Panel, "Close", 400, 550).onClick.AddListener(SleepingPopup.Close);

            var gpg = Add<GooglePlayGamesFeaturesPopup>("GooglePlayGamesPopup", Popups.transform, W, H);
            gpg._facebookInviteBg = Bg(gpg.transform, "Bg");
            gpg.Panel = Panel(gpg.transform);
            Btn(gpg.Panel, "Close", 400, 550).onClick.AddListener(gpg.Close);
            Popup<StarterPackPopup>(p => new object[] { "_panelAnimator", p.gameObject.AddComponent<Animator>() });

            // Two Panels are made, and both join _panels: the first is the passive window, the
            // second the popup window, with a full-size background image inside it.
            PopupWindow = Add<PopupManager>("PopupWindow", Popups.transform, W, H);
            var passive = Panel(PopupWindow.transform).gameObject;
            panel = Panel(PopupWindow.transform).gameObject;
            Graphic<Image>("Bg", panel.transform, 0, 0, W, H);
            Fill(Wire(PopupWindow, "_popupWindowObject", panel, "_okButton", Btn(panel.transform, "Ok", 0, -300), "_popupAudio", Clip("Popup"),
                "_passiveWindowObject", passive, "_passiveWindowText", Label(passive.transform, "Text")), panel.transform);

            QuitApp = Add<QuitAppPopup>("QuitAppPopup", Popups.transform, W, H);
            QuitApp.Panel = Panel(QuitApp.transform);
            Btn(QuitApp.Panel, "Yes", -250, -200).onClick.AddListener(QuitApp.Quit);
            Btn(QuitApp.Panel, "No", 250, -200).onClick.AddListener(QuitApp.Close);

            BuildBoxOpenDisplay();
            Tooltip = Add<TooltipManager>("Tooltip", Popups.transform, W, H);
            var bubble = Node("Bubble", Tooltip.transform, 0, 0, 500, 150).transform;
            Wire(Tooltip, "_tooltip", bubble, "_text", Label(bubble, "Text"));
            // The notifications strip is 200 high and moved 700 up from the canvas centre, near
            // the top.
            Notifications = Add<NotificationsManager>("Notifications", Popups.transform, W, 200);
            Notifications.transform.localPosition = new Vector3(0, 700, 0);
            var toast = Node("Toast", Notifications.transform, 0, 0, 900, 150);
            Label(toast.transform, "Text");
            Wire(Notifications, "_textAnimator", toast.AddComponent<Animator>());
            Loading = Add<LoadingManager>("Loading", Popups.transform, W, H);
            Wire(Loading, "_panel", Graphic<Image>("Panel", Loading.transform, 0, 0, W, H).gameObject);
        }

        // The language list, in place of the settings' panel while it is open; LanguageSelectionMenu makes a toggle
        // of the template for each language.
        void BuildLanguages(Transform settings)
        {
            var panel = Graphic<Image>("LanguagePanel", Popups.transform, 0, 0, W, H);
            var languages = Add<LanguageSelectionMenu>("Languages", panel.transform, 1000, 1400);
            languages.gameObject.AddComponent<VerticalLayoutGroup>().spacing = 20f;
            var template = Btn<Toggle>(languages.transform, "LanguageTemplate", 0, 0);
            template.group = languages.gameObject.AddComponent<ToggleGroup>();
            Label(template.transform, "Label");
            // Settings must already be built, because its _bg is read here.
            var settingsBg = Get<Graphic>(Settings, "_bg");
            Wire(languages, "_bg", panel, "_panel", panel.gameObject, "_settingsBg", settingsBg, "_settingsPanel", settings.gameObject);
            panel.gameObject.SetActive(false);
            _panels.Add(panel.gameObject);
            // The button swaps the settings panel for the language panel and moves touch blocking
            // from the settings background to the language panel.
            Btn(settings, "LanguageButton", -250, 100).onClick.AddListener(() =>
            {
                settings.gameObject.SetActive(false);
                settingsBg.raycastTarget = false;
                panel.gameObject.SetActive(true);
                panel.raycastTarget = true;
            });
        }

        void BuildBoxOpenDisplay()
        {
            BoxOpenDisplay = Add<RewardBoxOpenDisplay>("RewardBoxOpenDisplay", Popups.transform, W, H);
            BoxOpenDisplay.gameObject.AddComponent<Image>();
            // The display's content starts hidden, and Fill puts the remaining references inside
            // it.
            var content = Node("Content", BoxOpenDisplay.transform, 0, 0, W, H, false).transform;
            var camera = Add<Camera>("BoxCamera", BoxOpenDisplay.transform).gameObject;
            Fill(Wire(BoxOpenDisplay, "_itemsRemainingText", Label(Node("Remaining", content).transform, "Count"),
                "_legendaryParticles", Add<ParticleSystem>("LegendaryParticles", content).gameObject, "_boxCamera", camera,
                "_boxModelParent", Node("BoxModelParent", camera.transform).transform, "_boxOpenSound", Clip("BoxOpen"),
                "_boxNextItemSound", Clip("BoxNextItem")), content);
        }

        // --- the menu's managers (not UI) ---
        void BuildManagers()
        {
            // These are added under Managers while it is inactive, so none of them wakes until
            // Build switches Managers on.
            var m = Managers.transform;
            Add<MenuManager>("MenuManager", m);
            Add<AndroidBackButtonHandler>("BackButton", m);
            Add<DeviceChange>("DeviceChange", m);
            Add<ShopPackages>("ShopPackages", m);
            // The ad popup panel is made in Popups, not in Managers, so it draws with the other
            // popups.
            var adPopup = Panel(Popups.transform).gameObject;
            Wire(Add<AdManager>("AdManager", m), "_panel", adPopup, "_text", Label(adPopup.transform, "Text"));
            Tutorial = Add<TutorialManager>("TutorialManager", m);
            // Needs the tab buttons, tabs, slots, chests, shop groups and popups already built.
            // _boxesParent is the run tab that holds the slots, and _leftBox is the first slot's
            // Button. The two tutorial hands are inactive nodes in Popups, so they draw above the
            // menu.
            Wire(Tutorial, "_mode", Enum.Parse(Field(Tutorial, "_mode").FieldType, "Menu"), "_animalsLock", Node("AnimalsLock", TabButtons[1].transform),
                "_slotmachineButton", Node("SlotmachineButton", Tabs[2].transform, -400, 450), "_freeChestParent", FreeChestParent,
                "_diamondChestParent", DiamondChestParent, "_shopBoxesGroup", _shopBoxes, "_starterPackGroup", _starterPack,
                "_hand", Node("TutorialHand", Popups.transform, 0, 0, 150, 150, false).transform,
                "_handBottom", Node("TutorialHandBottom", Popups.transform, 0, 0, 150, 150, false).transform,
                "_boxesParent", Slots[0].transform.parent.gameObject, "_leftBox", Slots[0].GetComponent<Button>(),
                "_startUnlockButton", Get(RewardBoxPopup, "_startUnlockButton"), "_freeLifesButton", Get(FreeLife, "_button"),
                "_freeChestUnlockButton", Get(FreeBox, "_button"), "_powerupChestUnlockButton", Get(PowerupBox, "_button"),
                "_animalsButton", TabButtons[1].Toggle, "_shopButton", TabButtons[0].Toggle, "_mainMenuNavRunButton", TabButtons[2].Toggle,
                "_animalInfoPopupRunButton", Get(AnimalInfo, "_runButton"));

            // A root object made inactive, so FacebookHandler wakes only when Build switches it
            // on, after BuildSocial has wired its login and invite buttons.
            var fb = new GameObject("FacebookHandler");
            fb.SetActive(false);
            Facebook = fb.AddComponent<FacebookHandler>();
            var benefits = Panel(Popups.transform).gameObject;
            var invite = Panel(Popups.transform).gameObject;
            benefits.AddComponent<Animator>();
            invite.AddComponent<Animator>();
            // Each row of the NPC leaderboard table gets a blank Sprite named "Npc" plus the row's
            // _Name; the generic avatars are PlayerAvatar1 to PlayerAvatar4.
            Fill(Wire(Facebook, "_leaderboardPanel", _leaderboard, "_user", Resources.Load<GameObject>("Menu/FBUser"), "_facebookInvitePanel", invite,
                "_facebookBenefitsPanel", benefits, "_facebookBenefitsLoginButton", Btn(benefits.transform, "Login", 0, -300),
                "_npcSprites", Google2u.GSLeaderboardNPCs.Instance.Rows.Select(r => new Sprite { name = "Npc" + r._Name }).ToArray(),
                "_genericPlayerSprites", Enumerable.Range(1, 4).Select(i => new Sprite { name = "PlayerAvatar" + i }).ToArray(),
                "_facebookParticleEffect", Add<ParticleSystem>("FacebookParticles", fb.transform).gameObject), Popups.transform);
        }

        // --- building blocks ---
        // A popup: a full-screen background that takes touches only while the popup is shown, and its panel (hidden);
        // the rest of its references are filled in.
        T Popup<T>(Func<Transform, object[]> controls = null) where T : Component
        {
            // The popup root is full-screen under Popups with Bg and Panel inside it; _panel and
            // _bg are wired first, and then the controls are built by calling controls with the
            // panel.
            var popup = Add<T>(typeof(T).Name, Popups.transform, W, H);
            var bg = Bg(popup.transform, "Bg");
            var panel = Panel(popup.transform);
            panel.gameObject.AddComponent<Image>();
            Wire(popup, "_panel", panel.gameObject, "_bg", bg);
            // A null controls gives an empty pair list; Fill then makes placeholders inside the
            // panel for every engine reference still unset.
            return Fill(Wire(popup, controls == null ? new object[0] : controls(panel)), panel);
        }

        RectTransform Panel(Transform parent)
        {
            // Inactive, 1000 x 1400, and added to _panels, so each popup panel counts as a swipe
            // blocker.
            var panel = Node("Panel", parent, 0, 0, 1000, 1400, false);
            _panels.Add(panel);
            return (RectTransform)panel.transform;
        }

        public static Graphic Bg(Transform parent, string name)
        {
            var bg = Graphic<Image>(name, parent, 0, 0, W, H);
            // Raycasts start off, so the hidden background does not block touches.
            bg.raycastTarget = false;
            return bg;
        }

        static Text Label(Transform parent, string name)
        {
            var text = Graphic<Text>(name, parent, 0, 0, 800, 50);
            // Labels take no raycasts, so a label never blocks the button it sits on.
            text.raycastTarget = false;
            return text;
        }

        static Button Btn(Transform parent, string name, float x, float y) { return Btn<Button>(parent, name, x, y); }

        static T Btn<T>(Transform parent, string name, float x, float y) where T : Selectable
        {
            // Every control made here is a 240 x 150 Image with the Selectable added on the same
            // object, so the image is what taps hit.
            return Graphic<Image>(name, parent, x, y, 240, 150).gameObject.AddComponent<T>();
        }

        static T Graphic<T>(string name, Transform parent, float x, float y, float w, float h) where T : Graphic
        {
            return Node(name, parent, x, y, w, h).AddComponent<T>();
        }

        static T Add<T>(string name, Transform parent, float w = 100, float h = 100) where T : Component
        {
            return Node(name, parent, 0, 0, w, h).AddComponent<T>();
        }

        // A UI object (RectTransform) of size w x h at (x, y) from its parent's centre.
        public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
        {
            // When active is false, the object is switched off as soon as it is made.
            var go = new GameObject(name, typeof(RectTransform));
            if (!active) go.SetActive(false);
            var rt = (RectTransform)go.transform;
            // SetParent with false keeps the local values, so the size and position set next are
            // measured from the parent's centre under the default centre anchors.
            if (parent != null) rt.SetParent(parent, false);
            rt.sizeDelta = new Vector2(w, h);
            rt.anchoredPosition = new Vector2(x, y);
            return go;
        }


        // Each serialized reference of c still unset gets its own object below parent, named after the field: a UI
        // object with the engine component the field asks for (a Graphic is a label; labels and images take no touches), or a blank art
        // asset. References to the game's own scripts stay as they are.
        static T Fill<T>(T c, Transform parent) where T : Component
        {
            // Walks from the concrete type up to MonoBehaviour, so fields declared on base classes
            // are filled too; DeclaredOnly keeps each field from being seen twice.
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var type = f.FieldType;
                    // Skipped: non-serialized fields, private fields without SerializeField,
                    // fields not holding a UnityEngine.Object, fields already set, types from an
                    // assembly other than UnityEngine.Object's, and ScriptableObjects.
                    if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || !typeof(Object).IsAssignableFrom(type)
                        || f.GetValue(c) != null || type.Assembly != typeof(Object).Assembly || typeof(ScriptableObject).IsAssignableFrom(type)) continue;
                    // The leading underscores are dropped for the object's name: _popupText gives
                    // popupText.
                    var name = f.Name.TrimStart('_');
                    object value;
                    // A GameObject field gets a bare node, and a Transform or RectTransform field
                    // that node's RectTransform.
                    if (type == typeof(GameObject)) value = Node(name, parent);
                    else if (type == typeof(Transform) || type == typeof(RectTransform)) value = Node(name, parent).transform;
                    else if (!typeof(Component).IsAssignableFrom(type))
                    {
                        // Other non-component types, such as assets, are made with their public
                        // parameterless constructor; a type without one makes CreateInstance
                        // throw.
                        var asset = (Object)Activator.CreateInstance(type);
                        asset.name = name;
                        value = asset;
                    }
                    else
                    {
                        var go = Node(name, parent);
                        if (typeof(Selectable).IsAssignableFrom(type)) go.AddComponent<Image>();
                        // A field typed as the abstract Graphic gets a Text, because Graphic
                        // itself cannot be added.
                        var component = go.AddComponent(type == typeof(Graphic) ? typeof(Text) : type);
                        if (component is Graphic && !(component is Selectable)) ((Graphic)component).raycastTarget = false;
                        value = component;
                    }
                    f.SetValue(c, value);
                }
            return c;
        }



        // --- social parts: Facebook login and leaderboard, friend rewards, Google Play Games popup, achievements ---
        public Button FacebookLoginButton, FacebookInviteButton, GooglePlayGamesButton;
        public HighscoreFilter LeaderboardFilter;
        public FriendRewardsAvailableDisplay FriendRewardsBadge;
        public Toggle FacebookToggle;
        public GooglePlayGamesFeaturesPopup GooglePlayGames;

        void BuildSocial()
        {
            var tab = Tabs[4].transform;
            // The leaderboard panel stacks its entries 10 apart.
            _leaderboard.AddComponent<VerticalLayoutGroup>().spacing = 10f;
            // The login and invite buttons share the spot (-300, 780), and the invite button
            // starts hidden; FacebookHandler gets each as a one-element list.
            FacebookLoginButton = Btn(tab, "FacebookLogin", -300, 780);
            FacebookLoginButton.onClick.AddListener(() => Facebook.Login(true));
            FacebookInviteButton = Btn(tab, "FacebookInvite", -300, 780);
            FacebookInviteButton.onClick.AddListener(Facebook.ShowInviteDialog);
            FacebookInviteButton.gameObject.SetActive(false);
            Wire(Facebook, "_facebookLoginButtons", new[] { FacebookLoginButton.gameObject }, "_facebookInviteButtons", new[] { FacebookInviteButton.gameObject });
            // Built inactive and switched on once both filter buttons and their listeners are in
            // place.
            var filter = Node("Filter", tab, 200, 780, 500, 150, false);
            LeaderboardFilter = filter.AddComponent<HighscoreFilter>();
            LeaderboardFilter.FriendFilterButton = Btn(filter.transform, "FriendsFilter", -130, 0);
            // The friends filter starts non-interactable and greyed to 0.5, so only the global
            // filter can be tapped at first.
            LeaderboardFilter.FriendFilterButton.interactable = false;
            LeaderboardFilter.FriendFilterButton.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            LeaderboardFilter.GlobalFilterButton = Btn(filter.transform, "GlobalFilter", 130, 0);
            LeaderboardFilter.FriendFilterButton.onClick.AddListener(LeaderboardFilter.UserActionActivateFriendFilter);
            LeaderboardFilter.GlobalFilterButton.onClick.AddListener(LeaderboardFilter.UserActionActivateGlobalFilter);
            filter.SetActive(true);
            // The badge sits at (70, 70) on the 200-square leaderboard nav button, in its top
            // right.
            var badge = Node("FriendRewards", TabButtons[4].transform, 70, 70, 60, 60).transform;
            FriendRewardsBadge = Wire(Add<FriendRewardsAvailableDisplay>("FriendRewardsDisplay", TabButtons[4].transform), "_panel", badge, "_text", Label(badge, "Count"));

            // Found in Popups, inactive children included, rather than kept from BuildPopups;
            // BuildPopups must already have run.
            GooglePlayGames = Popups.GetComponentInChildren<GooglePlayGamesFeaturesPopup>(true);
            GooglePlayGamesButton = Btn(tab, "GooglePlayGamesButton", 430, 600);
            GooglePlayGamesButton.onClick.AddListener(GooglePlayGames.Show);
            Btn(GooglePlayGames.Panel, "Achievements", 0, 200).onClick.AddListener(GooglePlayGames.OpenAchievementsUI);
            Btn(GooglePlayGames.Panel, "Leaderboards", 0, 0).onClick.AddListener(GooglePlayGames.OpenLeaderboardsUI);
            Btn(GooglePlayGames.Panel, "SignOut", 0, -200).onClick.AddListener(GooglePlayGames.SignOutAndClose);

            // The settings panel is read back as a GameObject, and the toggle goes at y = -300,
            // which continues the 150 spacing of the four toggles above it.
            FacebookToggle = Btn<Toggle>(((GameObject)Get(Settings, "_panel")).transform, "FacebookToggle", 300, -300);
            Label(FacebookToggle.transform, "Label");
            FacebookToggle.gameObject.AddComponent<FacebookSettingsToggle>();

            Add<_WildCity.PowerUp.AchievementsManager>("AchievementsManager", Managers.transform);
            Wire(Tutorial, "_showBenefitsAfterLevel", 5);
        }
    }
}
