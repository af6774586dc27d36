/*
 * Builds the menu scene's collection tab, shop tab, package offers and slot machine popup, and
 * keeps the created parts in public fields so other code can reach them.
 * BuildCollectionShopAndSlotMachine calls the three builders first, because the tutorial wiring
 * that follows reads what they produced: AnimalButtons, the powerup holder and the slot machine's
 * back button. Most parts are placed on objects that already exist under Tabs, Popups and
 * Managers, and are found with GetComponentInChildren(true) so inactive objects are included. Wire
 * receives pairs of field names and values, and Get reads a named member back.
 */
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using _WildCity.Scripts.UI;
using SIS;
using UnityEngine;
using UnityEngine.UI;
using static WildCity.Host.Wiring;

namespace WildCity.Host
{
    // The menu scene's collection (animals and powerups), shop (SIS shop rows, special offers, the packages),
    // slot machine and the selected animal's stats, as the Unity scene holds them; built inactive with the rest.
    public partial class MenuScene
    {
        /// <summary>
        /// Assigned by the builders below; they stay null until BuildCollectionShopAndSlotMachine
        /// has run.
        /// </summary>
        public SlotMachine SlotMachine;
        public BuyItemPopup BuyItem;
        public StarterPackPopup StarterPack;
        public ShopPackages ShopPackages;
        public SpecialOfferDisplay SpecialOffers;
        public Transform AnimalButtons, CoinItems, LifeItems, BoxItems;
        public MainMenuAnimalStatsDisplay AnimalStats;

        void BuildCollectionShopAndSlotMachine()
        {
            BuildCollection();
            BuildShop();
            BuildSlotMachine();
            // what the collection's and the shop's tutorials point at; the masks darken the menu around the hand
            var collection = Tabs[1].GetComponentInChildren<CollectionScroller>(true);
            var powerupInfo = Popups.GetComponentInChildren<PowerupInfoPopup>(true);
            // This needs AnimalButtons, which BuildCollection assigns. Called before it, the
            // tutorial would be given null for _animalsButtonsParent.
            Wire(Tutorial, "_animalsButtonsParent", AnimalButtons, "_animalScrollView", Get(collection, "_scrollRect"),
                "_animalLevelupButton", Get(AnimalInfo, "_levelUpButton"), "_powerupButtonsParent", Get(collection, "_powerupsHolder"),
                "_powerupLevelupButton", Get(powerupInfo, "_levelUpButton"), "_powerupInfoPopupCloseButton", Get(powerupInfo, "_closeButton"),
                "_shopScrollView", Get(Tabs[0].GetComponentInChildren<ShopScroller>(true), "_scrollRect"),
                "_animalsButtonMask", Mask("AnimalsButtonMask"), "_runButtonMask", Mask("RunButtonMask"));
            // The stats panel is placed at (-300, -120) with size 300 by 100 inside the third tab.
            var stats = Node("AnimalStats", Tabs[2].transform, -300, -120, 300, 100);
            AnimalStats = Fill(stats.AddComponent<MainMenuAnimalStatsDisplay>(), stats.transform);
        }

        // Animals in a grid of toggles, then the unlocked and the locked powerups (each list made from its template).
        void BuildCollection()
        {
            var scroller = Tabs[1].GetComponentInChildren<CollectionScroller>(true);
            var animals = (Transform)Get(scroller, "_animalsHolder");
            // The scroller's animal holder is placed at y 350 and its powerup holder at y -500, so
            // the two sit one above the other in the same scroll content.
            Arrange(animals, 0, 350, 1000, 1000);
            AnimalButtons = GridOf("Animals", animals, 0, -40, 1000, 900, 180, 5).transform;
            Label(AnimalButtons, "Title");
            foreach (var type in PlayerInventory.AllAnimalTypes)
            {
                // Each type gets an image named "Animal" plus the type, a Toggle, and an
                // AnimalInfoDisplay whose _animal is that type.
                var button = Graphic<Image>("Animal" + type, AnimalButtons, 0, 0, 180, 180).gameObject;
                button.AddComponent<Toggle>();
                Fill(Wire(button.AddComponent<AnimalInfoDisplay>(), "_animal", type), button.transform);
            }
            var powerups = (Transform)Get(scroller, "_powerupsHolder");
            Arrange(powerups, 0, -500, 1000, 500);
            // This runs twice, unlocked first, giving two separate grids at y 120 and y -130. Each
            // grid's manager gets the matching _lockedOnly flag, and each grid holds one Powerup
            // template.
            foreach (var locked in new[] { false, true })
            {
                var list = GridOf(locked ? "Locked" : "Unlocked", powerups, 0, locked ? -130 : 120, 1000, 240, 110, 9);
                Wire(list.AddComponent<PowerupInfoDisplayManager>(), "_lockedOnly", locked);
                var template = Graphic<Image>("Powerup", list.transform, 0, 0, 110, 110).gameObject;
                template.AddComponent<Button>();
                var display = template.AddComponent<PowerupInfoDisplay>();
                // The template's UpgradeAvailable child is passed as a one-element array.
                Fill(Wire(display, "_upgradeAvailable", new[] { Node("UpgradeAvailable", template.transform) }), template.transform);
            }
            // The badge sits at offset (70, 70) on the second tab button. Turning raycastTarget
            // off keeps the badge from catching clicks meant for the button beneath it.
            var badge = Graphic<Image>("LevelUpBadge", TabButtons[1].transform, 70, 70, 60, 60);
            badge.raycastTarget = false;
            Label(badge.transform, "Count");
            badge.gameObject.AddComponent<LevelupAvailableDisplay>();
        }

        // The shop tab's rows (SIS containers): special offers, boxes, coins and lives; ShopManager fills them.
        void BuildShop()
        {
            var scroller = Tabs[0].GetComponentInChildren<ShopScroller>(true);
            // Arrange returns the same transform it is given, so the holder can be positioned and
            // stored in one line.
            var lifes = Arrange((Transform)Get(scroller, "_lifesHolder"), 0, -750, 1000, 300);
            var gold = Arrange((Transform)Get(scroller, "_goldHolder"), 0, -420, 1000, 300);
            Label(lifes, "Title");
            LifeItems = GridOf("Items", lifes, 0, -20, 1000, 260, 190, 5).transform;
            Label(gold, "Title");
            CoinItems = GridOf("Items", gold, 0, -20, 1000, 260, 160, 6).transform;
            // The box grid goes on _shopBoxes, not on a holder read from the scroller.
            BoxItems = GridOf("Items", _shopBoxes.transform, 0, 0, 1000, 600, 300, 3).transform;
            // Each container links an id to a prefab loaded from Resources and to the grid created
            // above.
            var containers = new List<ShopContainer>
            {
                new ShopContainer { id = "coins", prefab = Resources.Load<GameObject>("Shop/CoinPack"), parent = CoinItems },
                new ShopContainer { id = "lifes", prefab = Resources.Load<GameObject>("Shop/LifePack"), parent = LifeItems },
                new ShopContainer { id = "boxes", prefab = Resources.Load<GameObject>("Shop/BoxPack"), parent = BoxItems }
            };
            // Add returns the new component, so its containers list can be set right away.
            Add<ShopManager>("ShopManager", Managers.transform).containers = containers;

            var frame = Node("Frame", _starterPack.transform, 0, 0, 1000, 400);
            Label(frame.transform, "Title");
            // The frame is passed as _specialOfferContainer and the two-item grid inside it as
            // _container.
            SpecialOffers = Wire(_starterPack.gameObject.AddComponent<SpecialOfferDisplay>(), "_specialOfferContainer", frame,
                "_container", GridOf("Items", frame.transform, 0, 0, 1000, 400, 400, 2).transform);

            // This expects ShopPackages to exist already under Managers, since it is looked up
            // there rather than added.
            ShopPackages = Managers.GetComponentInChildren<ShopPackages>(true);
            Wire(ShopPackages, "_packages", new List<ShopPackages.PackageSetup>
            {
                Offer(ShopPackages.Packages.starterPackage, "Shop/StarterPackage", "StarterPackBox", 1, 1, 12, 31),
                Offer(ShopPackages.Packages.winterPackage, "Shop/WinterPackage", "WinterPackBox", 12, 1, 2, 29)
            });
            // Popups are built inactive, so the lookup passes true to include inactive children.
            BuyItem = Popups.GetComponentInChildren<BuyItemPopup>(true);
            StarterPack = Popups.GetComponentInChildren<StarterPackPopup>(true);
            // the offer's item stands above the panel, outside it (Show looks for its button before the panel is shown)
            Btn(((GameObject)Get(StarterPack, "_panel")).transform, "Close", 400, 550).onClick.AddListener(StarterPack.Hide);
            // _content is a fresh 400 by 400 node on the popup itself, not on _panel.
            Wire(StarterPack, "_content", Node("Offer", StarterPack.transform, 0, 0, 400, 400).transform);
        }

        // A package of the shop: its item, the GSTutorialBoxConfig row it gives, the days it is offered (any level).
        static ShopPackages.PackageSetup Offer(ShopPackages.Packages package, string prefab, string box, int startMonth, int startDay, int endMonth, int endDay)
        {
            // The item is loaded as an IAPItem from the given Resources path. The box name is
            // stored as ContentBox.
            return new ShopPackages.PackageSetup
            {
                Package = package, Prefab = Resources.Load<IAPItem>(prefab), ContentBox = box,
                StartMonth = startMonth, StartDay = startDay, EndMonth = endMonth, EndDay = endDay
            };
        }

        // The slot machine: a full-screen popup with five reels, opened by the run tab's slot machine button.
        void BuildSlotMachine()
        {
            var root = Graphic<Image>("SlotMachine", Popups.transform, 0, 0, W, H).gameObject;
            // The popup starts hidden. The open button's listener further down activates it again.
            root.SetActive(false);
            SlotMachine = root.AddComponent<SlotMachine>();
            // Reel i is centred at x = -400 + 200i, which gives -400, -200, 0, 200 and 400. With a
            // width of 180 this leaves a 20 gap between reels.
            var reels = Enumerable.Range(0, 5).Select(i => (RectTransform)Node("Reel" + i, root.transform, -400 + 200 * i, 200, 180, 540).transform).ToArray();
            var back = Btn(root.transform, "SlotBack", 400, 800);
            // The same back button is also given to the tutorial as _slotmachineBackButton.
            back.onClick.AddListener(SlotMachine.HideAnimated);
            Fill(Wire(SlotMachine, "_spinButton", Btn(root.transform, "Spin", -250, -400), "_spinButtonAd", Btn(root.transform, "AdSpin", 250, -400),
                "_backButton", back, "_getPrizeButton", Btn(root.transform, "GetPrize", 0, -600), "_slotParents", reels,
                "_highlights", reels.Select(r => Graphic<Image>("Highlight", r, 0, 0, 180, 180)).ToArray(),
                "_slotSprites", new[] { "Coin", "Heart", "Box", "Diamond", "Tiger", "Star" }.Select(s => new Sprite { name = "Slot" + s }).ToArray(),
                "_imageHolder", Resources.Load<SlotImage>("Menu/SlotImage"), "_spinSpeed", 1500f), root.transform);
            // Highlights are read back from the slot machine and made non-raycastable, so they do
            // not intercept clicks on the reels.
            foreach (var h in (Image[])Get(SlotMachine, "_highlights")) h.raycastTarget = false;

            var open = (GameObject)Get(Tutorial, "_slotmachineButton");
            // The object already exists on the tutorial. It gets an Image so the Button has a
            // graphic for raycasts.
            open.AddComponent<Image>();
            open.AddComponent<Button>().onClick.AddListener(() => SlotMachine.gameObject.SetActive(true));
            Wire(open.AddComponent<SlotmachineButtonHighlight>(), "_highlight", Node("Highlight", open.transform));
            // The start button receives the same SlotMachine instance.
            Wire(StartButton, "_slotMachine", SlotMachine);
            Wire(Tutorial, "_slotmachineParent", root, "_slotmachineBackButton", back);
        }

        /// <summary>
        /// The mask is a background under Popups. It starts inactive and is handed to the tutorial,
        /// which switches it on.
        /// </summary>
        GameObject Mask(string name)
        {
            var mask = Bg(Popups.transform, name).gameObject;
            mask.SetActive(false);
            return mask;
        }

        /// <summary>
        /// The cast throws if t is a plain Transform rather than a RectTransform. The method only
        /// sets size and anchored position, not anchors or pivot.
        /// </summary>
        static Transform Arrange(Transform t, float x, float y, float w, float h)
        {
            var rt = (RectTransform)t;
            rt.sizeDelta = new Vector2(w, h);
            rt.anchoredPosition = new Vector2(x, y);
            return t;
        }

        /// <summary>
        /// Every grid uses square cells of the given size with 10 spacing. Position and size come
        /// from Node.
        /// </summary>
        static GameObject GridOf(string name, Transform parent, float x, float y, float w, float h, float cell, int columns)
        {
            var grid = Node(name, parent, x, y, w, h).AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(cell, cell);
            grid.spacing = new Vector2(10, 10);
            grid.constraintCount = columns;
            return grid.gameObject;
        }
    }
}
