/*
 * Runs the game's one-time tutorials and unlock hints in two scene modes. In the menu it waits for
 * the player inventory to load, then CheckTutorialProgress compares the reached and last-played
 * level numbers against inspector thresholds, reveals unlocked UI and starts hint chains that
 * point a hand at one control after another. In a level it spawns tap and swipe hint prefabs and
 * picks a powerup whose tutorial section the level generator inserts. Completed tutorials live in
 * a TutorialSettings object that Load decodes from a base64 JSON cloud variable and Save writes
 * back. SetDone and the OnOpen handlers wait until Load has run, and SetDone by default re-runs
 * CheckTutorialProgress, so finishing one step can start the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using CloudOnce;
using ProceduralToolkit;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Facebook.Unity;
using UnityEngine.Events;
using _WildCity;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.PowerUp;
using _WildCity.Procedual;
using _WildCity.Rewards;
using _WildCity.UI;

/// <summary>
/// OnEnable assigns _instance itself, so the most recently enabled manager is the one Instance
/// returns.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// Maps each powerup type to the Section that GetPowerupTutorialSectionAndActivate returns
    /// while that powerup's tutorial is active.
    /// </summary>
    [Serializable]
    // ReSharper disable once InconsistentNaming
    private class PowerupTutorialSectionDict : UDictionary<PowerupType, Section>
    {
    }

    /// <summary>
    /// Selects which branches Awake, OnEnable, Start and CheckTutorialProgress run; the IsMenu
    /// inspector conditions hide the fields that the other mode does not use.
    /// </summary>
    private enum TutorialManagerMode
    {
        Menu,
        Ingame
    }

    /// <summary>
    /// Persisted through JsonUtility. TutorialsDone holds each finished type once, and
    /// NotificationRequestTime holds a DateTime.ToBinary value. PowerupTutorialsShown holds the
    /// powerups whose in-level tutorial has already run.
    /// </summary>
    [Serializable]
    private class TutorialSettings
    {
        public List<TutorialType> TutorialsDone = new List<TutorialType>();
        public long NotificationRequestTime;
        public List<PowerupType> PowerupTutorialsShown = new List<PowerupType>();
    }

    [SerializeField]
    [Inspect(Priority = -1000)]
    private TutorialManagerMode _mode;

    /// <summary>
    /// JsonUtility stores enum values as integers, so inserting or reordering members changes how
    /// saved progress is read. Some members are shown lessons. Others, such as SlotmachineUnlock,
    /// FreeBoxesUnlock, DiamondChestUnlocked, AnimalsUnlockStarted and SecondAnimal, are only
    /// unlock markers that CheckTutorialProgress sets once a level threshold is reached.
    /// </summary>
    public enum TutorialType
    {
        None,
        Tap,
        Swipe,
        BoxesSlots,
        Lives,
        DoubleCoin,
        NotificationRequest1,
        NotificationRequest2,
        SlotmachineUnlock,
        AnimalsUnlockStarted,
        AnimalsUnlockComplete,
        SecondAnimal,
        ShopUnlock,
        DiamondChestUnlocked,
        AnimalLevelup,
        PowerupLevelup,
        PowerupBoxPointer,
        FreeBoxesUnlock,
        FreeBoxPointer,
        Diamond,
        OpenAllButton,
        ItemUse,
        RewardBoxIntro,
        StaminaIntro,
        ShopFirstOpen,
        CollectionFirstOpen,
        LeaderboardFirstOpen,
        CameraLooseCondition,
        FBBenefits,
        SlotmachineFirstOpen,
        LockedBoxUnlock
    }

    /// <summary>
    /// Names the hint prefab currently on screen. The swipe and tap done-predicates end their
    /// prefab when this value changes. The tap reminder and the repeated swipe hint only spawn
    /// while it is None.
    /// </summary>
    public TutorialType ActiveTutorial { get; private set; }

    [SerializeField] private bool _debugUnlockAll;

    [SerializeField] private bool _forceShowTutorial;

    /// <summary>
    /// Returned instead of a powerup section when the current level number is 0.
    /// </summary>
    [SerializeField] private Section _blockerTutorialSection;

    [SerializeField] [GroupAttribute("Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private PowerupTutorialSectionDict _powerupSectionMapping = new PowerupTutorialSectionDict();

    [SerializeField] private GameObject _slotmachineParent;

    [SerializeField] [Group("Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private PowerupButton _powerupButton;

    [SerializeField] [Group("Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _powerupButtonMask;

    [SerializeField] [Group("Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _rescueRingTapPrefab;

    [SerializeField] [Group("Tap Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _tapTutorialPrefab;

    /// <summary>
    /// Compared with LevelNumber + 1, so the default of 1 means the level whose zero-based number
    /// is 0.
    /// </summary>
    [SerializeField] [Group("Tap Tutorial")] [Inspect("IsMenu", Condition = false)]
    private int _tapTutorialInLevel = 1;

    /// <summary>
    /// Seconds that must pass after PlayerJumped with no further jump before the tap reminder
    /// prefab appears.
    /// </summary>
    [SerializeField] [Group("Tap Tutorial")] [Inspect("IsMenu", Condition = false)]
    private int _showTapReminderAfterSeconds = 5;

    [SerializeField] [Group("Swipe Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _swipeTutorialPrefab;

    [SerializeField] [Group("Swipe Tutorial")] [Inspect("IsMenu", Condition = false)]
    private int _swipeTutorialInLevel = 2;

    [SerializeField] [Group("Swipe Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject[] _pauseMenuButton;

    [SerializeField] [Group("Boxen Slots")] [Inspect("IsMenu", Condition = true)]
    private GameObject _boxesParent;

    /// <summary>
    /// Compared with levelReached (CloudVariables.LevelReached + 1) using &gt;=, for both the box
    /// intro and the locked-box intro.
    /// </summary>
    [SerializeField] [Group("Boxen Slots")] [Inspect("IsMenu", Condition = true)]
    private int _unlockBoxesAfterLevel = 2;

    [SerializeField] [Group("Boxen Slots")] [Inspect("IsMenu", Condition = true)]
    private Selectable _leftBox;

    [SerializeField] [Group("Boxen Slots")] [Inspect("IsMenu", Condition = true)]
    private Selectable _startUnlockButton;

    [SerializeField] [Group("Coins Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _coinsParent;

    [SerializeField] [Group("Coins Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _coinsParentResults;

    [SerializeField] [Group("Coins Tutorial")] [Inspect("IsMenu", Condition = false)]
    private Sprite _coinSprite;

    /// <summary>
    /// No IsMenu condition is set, so this field is shown in both modes.
    /// </summary>
    [SerializeField] [Group("Coins Tutorial")]
    private int _coinsTutorialInLevel;

    [SerializeField] [Group("Lifes Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _lifesParent;

    [SerializeField] [Group("Lifes Tutorial")] [Inspect("IsMenu", Condition = false)]
    private Sprite _lifesSprite;

    [SerializeField] [Group("Lifes Tutorial")]
    private int _lifesTutorialInLevel;

    [SerializeField] [Group("Lifes Tutorial")] [Inspect("IsMenu", Condition = true)]
    private Button _freeLifesButton;

    [SerializeField] [Group("Double Coin Popup")] [Inspect("IsMenu", Condition = false)]
    private string _doubleCoinTextKey;

    [SerializeField] [Group("Double Coin Popup")] [Inspect("IsMenu", Condition = false)]
    private int _doubleCoinInLevel = 3;

    [SerializeField] [Group("Notification Request")]
    private GameObject _notificationRequestPopup;

    [SerializeField] [Group("Notification Request")]
    private int _notificationRequestInLevel = 3;

    [SerializeField] [Group("Slotmachine Unlock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _slotmachineButton;

    [SerializeField] [Group("Slotmachine Unlock")] [Inspect("IsMenu", Condition = true)]
    private int _slotmachineIntroAfterLevel = 3;

    [SerializeField] [Group("Diamond Tutorial")] [Inspect("IsMenu", Condition = false)]
    private GameObject _diamondUIParentResults;

    [SerializeField] [Group("Diamond Tutorial")] [Inspect("IsMenu", Condition = false)]
    private int _diamondTutorialInLevel = 7;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _animalsLock;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private Toggle _animalsButton;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private Transform _animalsButtonsParent;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private Button _slotmachineBackButton;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private Toggle _mainMenuNavRunButton;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private Button _animalInfoPopupRunButton;

    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _animalsButtonMask;

    /// <summary>
    /// Used in two ways. BoxOpened compares it for equality with the last played level + 1.
    /// CheckTutorialProgress compares it with &gt;= against levelReached.
    /// </summary>
    [SerializeField] [Group("Animals Lock")] [Inspect("IsMenu", Condition = true)]
    private int _unlockAnimalsAfterLevel = 4;

    /// <summary>
    /// Also gates the StaminaIntro popup. Both checks use equality with the last played level + 1,
    /// so they fire only on that exact level.
    /// </summary>
    [SerializeField] [Group("Second Animal Tutorial")] [Inspect("IsMenu", Condition = true)]
    private int _secondAnimalTutorialAfterLevel = 4;

    [SerializeField] [Group("Slotmachine Reset")] [Inspect("IsMenu", Condition = true)]
    private int _slotmachineResetAfterLevel = 5;

    [SerializeField] [Group("Slotmachine Reset")] [Inspect("IsMenu", Condition = true)]
    private GameObject _slotmachineRerollButton;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _shopLock;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private Toggle _shopButton;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private ScrollRect _shopScrollView;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _coinsPlusParent;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _lifesPlusParent;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private int _unlockShopAfterLevel = 6;

    /// <summary>
    /// Read by ShopBoxesEnabled and by CheckTutorialProgress, which makes the shop box and starter
    /// pack groups interactable from this level on.
    /// </summary>
    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private int _enableShopBoxesAfterLevel = 6;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private CanvasGroup _shopBoxesGroup;

    [SerializeField] [Group("Shop Lock")] [Inspect("IsMenu", Condition = true)]
    private CanvasGroup _starterPackGroup;

    [SerializeField] [Group("Diamond Chest Unlock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _diamondChestParent;

    [SerializeField] [Group("Diamond Chest Unlock")] [Inspect("IsMenu", Condition = true)]
    private int _unlockDiamondChestAfterLevel = 7;

    [SerializeField] [Group("Free Chest Unlock")] [Inspect("IsMenu", Condition = true)]
    private GameObject _freeChestParent;

    [SerializeField] [Group("Free Chest Unlock")] [Inspect("IsMenu", Condition = true)]
    private Button _freeChestUnlockButton;

    [SerializeField] [Group("Free Chest Unlock")] [Inspect("IsMenu", Condition = true)]
    private int _freeChestAfterLevel = 9;

    [SerializeField] [Group("Powerup Box Unlock")] [Inspect("IsMenu", Condition = true)]
    private Button _powerupChestUnlockButton;

    [SerializeField] [Group("Animal Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private Button _animalLevelupButton;

    [SerializeField] [Group("Animal Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private int _animalLevelupTutorialAfterLevel = 10;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private Transform _powerupButtonsParent;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private Button _powerupLevelupButton;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private Button _powerupInfoPopupCloseButton;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private ScrollRect _animalScrollView;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private GameObject _runButtonMask;

    [SerializeField] [Group("Powerup Levelup Tutorial")] [Inspect("IsMenu", Condition = true)]
    private int _powerupLevelupTutorialAfterLevel = 13;

    [SerializeField] [Group("Shield Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private AudioMixerSnapshot _normalSnapshot;

    [SerializeField] [Group("Shield Powerup Tutorial")] [Inspect("IsMenu", Condition = false)]
    private AudioMixerSnapshot _durnigTutorialSnapshot;

    /// <summary>
    /// A pointer image that is re-parented onto whichever control a step targets. HandButtonOnClick
    /// and StartGameClicked hide it and detach it again.
    /// </summary>
    [SerializeField] private RectTransform _hand;

    [SerializeField] private RectTransform _handBottom;

    /// <summary>
    /// Compared for equality with levelReached, so the login prompt is offered only on that exact
    /// level.
    /// </summary>
    [SerializeField] [Group("Facebook Login Reminder Tutorial")] [Inspect("IsMenu", Condition = true)]
    private int _showBenefitsAfterLevel;

    [SerializeField]
    private GameObject _pauseButton;

    private bool _diamondRegistered;

    private TutorialSettings _settings = new TutorialSettings();

    /// <summary>
    /// Set by CheckPowerupTutorial. GetPowerupTutorialSectionAndActivate reads it, and
    /// ShowTapReminder stays silent while it has a value.
    /// </summary>
    private PowerupType? _powerupTutorialActive;

    private bool _showingPowerupTutorial;

    /// <summary>
    /// Makes DoAnimalsUnlockTutorial start only once per component lifetime, even though
    /// CheckTutorialProgress runs again after every SetDone. It also keeps the collection intro
    /// popup from showing while that chain runs.
    /// </summary>
    private bool _animalUnlockStartedInternal;

    /// <summary>
    /// Counts jumps into a blocker since the last normal jump; PlayerJumped resets it to zero.
    /// </summary>
    private int _blockerJump;

    /// <summary>
    /// Kept so that each jump can stop the pending reminder and restart the timer.
    /// </summary>
    private Coroutine _tapReminderCoroutine;

    /// <summary>
    /// False until Load has filled _settings, and reset by OnDisable. SetDone,
    /// SetPowerupTutorialDone and the OnOpen handlers wait on it.
    /// </summary>
    private bool _loaded;
    private EventSystem _eventSystem;

    /// <summary>
    /// Set when a menu check returns early because the last level was won. That early return skips
    /// the reset at the end of CheckTutorialProgress, so the next full pass still sees the flag and
    /// may offer the starter pack.
    /// </summary>
    private bool _wonLastLevel;

    /// <summary>
    /// Set at the start of every CheckTutorialProgress call, so only the first call in a
    /// component's lifetime sees false.
    /// </summary>
    private bool _firstStartOfferPopupChecked;

    /// <summary>
    /// Stores the exact delegate registered on each control so it can be removed later. The
    /// ContainsKey check in ShowHand keeps each control to one listener.
    /// </summary>
    private Dictionary<Selectable, UnityAction> _activeShowHandButtonCallbacks =
        new Dictionary<Selectable, UnityAction>();

    private Dictionary<Selectable, UnityAction<bool>> _activeShowHandToggleCallbacks =
        new Dictionary<Selectable, UnityAction<bool>>();

    [SerializeField] private bool _forcePowerupTutorial;

    [SerializeField] private PowerupType _debugTutorialPowerup;

    /// <summary>
    /// The menu hides locked features at startup. CheckTutorialProgress reveals them later from the
    /// saved done flags.
    /// </summary>
    protected override void Awake()
    {
        if (_mode == TutorialManagerMode.Menu)
        {
            _animalsLock.SetActive(false);
            _slotmachineButton.SetActive(false);
            _freeChestParent.SetActive(false);
            _diamondChestParent.SetActive(false);
            _shopBoxesGroup.interactable = false;
        }

        _eventSystem = EventSystem.current;
    }

    /// <summary>
    /// The ingame mode loads at once. The menu mode needs inventory data first, so it subscribes to
    /// Loaded; if the inventory has already loaded, it passes the handler to DelayExec with a zero
    /// delay instead of calling it inline.
    /// </summary>
    public void OnEnable()
    {
        _instance = this;

        if (_mode == TutorialManagerMode.Ingame)
        {
            Load();
        }
        else if (_mode == TutorialManagerMode.Menu)
        {
            if (!PlayerInventory.HasLoaded)
            {
                PlayerInventory.Loaded += PlayerInventoryOnLoaded;
            }
            else
            {
                this.DelayExec(0, PlayerInventoryOnLoaded);
            }
        }
    }

    /// <summary>
    /// Unsubscribing stops the static Loaded event from reaching this component. Clearing _loaded
    /// makes later SetDone calls wait for the next Load.
    /// </summary>
    public void OnDisable()
    {
        _loaded = false;
        PlayerInventory.Loaded -= PlayerInventoryOnLoaded;
    }

    private void Start()
    {
        // Level number 0 runs the scripted zoo escape sequence instead of the normal hints.
        if (_mode == TutorialManagerMode.Ingame && MapManager.Instance.Parameters.LevelNumber == 0)
        {
            StartCoroutine(DoZooEscapeTutorial());
        }
    }

    public PowerupType? PowerupTutorialActive
    {
        get { return _powerupTutorialActive; }
    }

    public bool ShowingPowerupTutorial
    {
        get { return _showingPowerupTutorial; }
    }

    /// <summary>
    /// Runs after a box is opened, using the last played level + 1. For example, if the player has
    /// just played level 0, lastLevelNumber is 1 and the first-powerup popup may appear.
    /// </summary>
    public void BoxOpened()
    {
        int lastLevelNumber = MapManager.LastPlayedLevel;
        lastLevelNumber += 1;

        Debug.Log(IsDone(TutorialType.ItemUse) + " - " + lastLevelNumber);
        // First powerup popup!
        if (!IsDone(TutorialType.ItemUse) && lastLevelNumber == 1 && !PlayerInventory.HasUpgradedPowerups)
        {
            // When the popup closes, ItemUse is marked done and, after a short delay, the hand
            // points at the start game button.
            PopupManager.Instance.DoPopupWindow(LanguageManager.Instance.GetTextValue("Tutorial.PowerupIntro"), null,
                () =>
                {
                    SetDone(TutorialType.ItemUse);
                    Button startGameButton = StartGameButton.Instance.GetComponent<Button>();
                    this.DelayExec(0.05f, () =>
                    {
                        ShowHand(startGameButton, () => { }, true, false);
                    });
                });
        }

        // Check for slot unlock animation
        if (!IsDone(TutorialType.AnimalsUnlockComplete) && lastLevelNumber == _unlockAnimalsAfterLevel)
        {
            // The marker is saved without re-checking, and then CheckTutorialProgress is called
            // once. In the menu this starts DoAnimalsUnlockTutorial if levelReached has also
            // reached the threshold.
            SetDone(TutorialType.AnimalsUnlockStarted, false);
            CheckTutorialProgress();
        }

        // Animal levelup
        if (!IsDone(TutorialType.AnimalLevelup) && PlayerInventory.CanUpgradeAnimal &&
            !PlayerInventory.HasUpgradedAnimals)
        {
            // The else-if means at most one upgrade chain starts from this method per call.
            DoAnimalsUpgradeTutorial();
        }
            // Powerup upgrade
        else if (!IsDone(TutorialType.PowerupLevelup) && PlayerInventory.CanUpgradePowerup &&
                 !PlayerInventory.HasUpgradedPowerups)
        {
            DoPowerupUpgradeTutorial();
        }
    }

    /// <summary>
    /// Shows the swipe hint the first time the player stands in front of a blocker. The prefab ends
    /// when the player moves from the captured position, another hint takes over, or the player
    /// dies; then Swipe is marked done.
    /// </summary>
    public void PlayerInfrontOfBlocker()
    {
        if (!IsDone(TutorialType.Swipe))
        {
            var currentPlayerPosition = Player.Instance.transform.position;
            ActiveTutorial = TutorialType.Swipe;
            Func<bool> doneFunction =
                () =>
                    Player.Instance.transform.position != currentPlayerPosition ||
                    ActiveTutorial != TutorialType.Swipe || Player.Instance.IsDead;
            SpawnTutorialPrefab(
                _swipeTutorialPrefab,
                doneFunction,
                () =>
                {
                    ActiveTutorial = TutorialType.None;
                    SetDone(TutorialType.Swipe);
                }
            );
        }
    }

    /// <summary>
    /// Fires only when the counter is exactly 3 and no hint is active. For example, jumps 1 and 2
    /// do nothing, jump 3 spawns the hint, and jumps 4 and beyond do nothing until PlayerJumped
    /// resets the count. Swipe is not marked done here.
    /// </summary>
    public void PlayerJumpAgainstBlocker()
    {
        _blockerJump++;
        if (_blockerJump == 3 && ActiveTutorial == TutorialType.None)
        {
            // Not done yet, show swipe again
            var currentPlayerPosition = Player.Instance.transform.position;
            ActiveTutorial = TutorialType.Swipe;
            Func<bool> doneFunction = () =>
                Player.Instance.transform.position != currentPlayerPosition ||
                ActiveTutorial != TutorialType.Swipe || Player.Instance.IsDead;
            SpawnTutorialPrefab(
                _swipeTutorialPrefab,
                doneFunction,
                () => { ActiveTutorial = TutorialType.None; }
            );
        }
    }

    /// <summary>
    /// Each jump restarts the reminder countdown, so the reminder only appears after a full pause
    /// without jumping.
    /// </summary>
    public void PlayerJumped()
    {
        _blockerJump = 0;
        if (_tapReminderCoroutine != null)
        {
            StopCoroutine(_tapReminderCoroutine);
        }

        _tapReminderCoroutine = StartCoroutine(ShowTapReminder());
    }

    /// <summary>
    /// After the wait, the tap prefab spawns only when no powerup tutorial is queued and no hint is
    /// active. ActiveTutorial is set to Swipe while the prefab is shown, so other hints wait.
    /// Unlike the other hints, its done-predicate checks only movement and death.
    /// </summary>
    private IEnumerator ShowTapReminder()
    {
        yield return new WaitForSeconds(_showTapReminderAfterSeconds);
        if (_powerupTutorialActive.HasValue)
        {
            yield break;
        }

        if (ActiveTutorial == TutorialType.None)
        {
            ActiveTutorial = TutorialType.Swipe;
            var currentPlayerPosition = Player.Instance.transform.position;
            SpawnTutorialPrefab(_tapTutorialPrefab, () =>
                        Player.Instance.transform.position != currentPlayerPosition || Player.Instance.IsDead,
                () => { ActiveTutorial = TutorialType.None; }
            );
        }
    }

    /// <summary>
    /// Hides the slot machine and masks the screen, then chains hand steps: the animals tab with
    /// the bottom hand, the third animal toggle, the run button of the info popup, and finally the
    /// start game button. AnimalsUnlockComplete is saved when the animal toggle is tapped, before
    /// the last two steps.
    /// </summary>
    private void DoAnimalsUnlockTutorial()
    {
        _slotmachineParent.SetActive(false);
        _animalsButtonMask.SetActive(true);
        ShowHand(
            _animalsButton,
            () =>
            {
                _animalsButtonMask.SetActive(false);
                // Depends on the child order under _animalsButtonsParent; index 2 is the third
                // child. The upgrade chain uses index 1 instead.
                var secondAnimalToggle = _animalsButtonsParent.GetChild(2).GetComponent<Toggle>();
                UnityUtils.ForceScrollTo(_animalScrollView, secondAnimalToggle.transform, -450);
                this.DelayExec(0.3f, () =>
                {
                    ShowHand(
                        secondAnimalToggle,
                        () =>
                        {
                            SetDone(TutorialType.AnimalsUnlockComplete);
                            this.DelayExec(0.3f, () =>
                            {
                                ShowHand(_animalInfoPopupRunButton, () =>
                                {
                                    Button startGameButton = StartGameButton.Instance.GetComponent<Button>();
                                    this.DelayExec(0.3f, () =>
                                    {
                                        ShowHand(startGameButton, () => { }, true, false);
                                    });
                                }, true, false);
                            });
                        }, true, false);
                });
            }, true, true
        );
    }

    /// <summary>
    /// Follows the same path as the unlock chain but uses the second child. AnimalLevelup is saved
    /// as soon as the levelup button is tapped, before the run and start steps are shown.
    /// </summary>
    private void DoAnimalsUpgradeTutorial()
    {
        _slotmachineParent.SetActive(false);
        _animalsButtonMask.SetActive(true);
        ShowHand(
            _animalsButton,
            () =>
            {
                _animalsButtonMask.SetActive(false);
                var firstAnimalToggle = _animalsButtonsParent.GetChild(1).GetComponent<Toggle>();
                UnityUtils.ForceScrollTo(_animalScrollView, firstAnimalToggle.transform, -450);
                this.DelayExec(0, () =>
                {
                    ShowHand(
                        firstAnimalToggle,
                        () =>
                        {
                            this.DelayExec(0.3f, () =>
                            {
                                ShowHand(_animalLevelupButton, () =>
                                {
                                    SetDone(TutorialType.AnimalLevelup);
                                    this.DelayExec(0.3f, () =>
                                    {
                                        ShowHand(_animalInfoPopupRunButton, () =>
                                        {
                                            Button startGameButton = StartGameButton.Instance.GetComponent<Button>();
                                            this.DelayExec(0.3f, () =>
                                            {
                                                ShowHand(startGameButton, () => { }, true, false);
                                            });
                                        }, true, false);
                                    });
                                }, true, false);
                            });
                        }, true, false);
                });
            }, true, true
        );
    }

    [Inspect]
    private void DoPowerupUpgradeTutorial()
    {
        // Walks the player through animals tab, an upgradable powerup, its levelup button, the
        // popup close button, the run nav toggle and the start button. PowerupLevelup is saved
        // when the levelup button is tapped.
        _slotmachineParent.SetActive(false);
        _animalsButtonMask.SetActive(true);
        ShowHand(
            _animalsButton,
            () =>
            {
                _animalsButtonMask.SetActive(false);
                var powerupInfoDisplays = _powerupButtonsParent.GetComponentsInChildren<PowerupInfoDisplay>();
                // LINQ First throws when no display reports LevelUpAvailable, so this step depends
                // on at least one upgradable powerup being present in the list.
                var powerupButton = powerupInfoDisplays.First(o => o.LevelUpAvailable).GetComponent<Button>();
                UnityUtils.ForceScrollTo(_animalScrollView, powerupButton.transform, -900);
                this.DelayExec(0, () =>
                {
                    ShowHand(
                        powerupButton,
                        () =>
                        {
                            this.DelayExec(0.2f, () =>
                            {
                                ShowHand(_powerupLevelupButton, () =>
                                {
                                    SetDone(TutorialType.PowerupLevelup);
                                    this.DelayExec(0.2f, () =>
                                    {
                                        ShowHand(_powerupInfoPopupCloseButton, () =>
                                        {
                                            this.DelayExec(0.0f, () =>
                                            {
                                                // The run button mask is shown only while the hand
                                                // points at the run nav toggle, and it is hidden
                                                // again when that toggle switches on.
                                                _runButtonMask.SetActive(true);
                                                ShowHand(_mainMenuNavRunButton, () =>
                                                {
                                                    _runButtonMask.SetActive(false);
                                                    this.DelayExec(0.2f, () =>
                                                    {
                                                        Button startGameButton =
                                                            StartGameButton.Instance.GetComponent<Button>();
                                                        this.DelayExec(0.2f, () =>
                                                        {
                                                            ShowHand(startGameButton, () => { }, true, false);
                                                        });
                                                    });
                                                }, true, true);
                                            });
                                        }, true, false);
                                    });
                                }, true, false);
                            });
                        }, true, false);
                });
            }, true, true
        );
    }

    private void PlayerInventoryOnLoaded()
    {
        // Unity's overloaded == reports a destroyed component as null, while the static Loaded
        // event can still hold this delegate; the check stops Load from running on a dead object.
        if (this == null || gameObject == null)
        {
            // WTF UNITY
            // But yes, this is happening
            return;
        }

        Load();
        CheckTutorialProgress();
    }

    /// <summary>
    /// Check if there's a new tutorial/event we can show the player in the current situation
    /// </summary>
    public void CheckTutorialProgress()
    {
        // The previous value is captured before the flag is set, so the random offer check further
        // down sees whether this is the first call.
        var firstStartOfferCheck = _firstStartOfferPopupChecked;
        _firstStartOfferPopupChecked = true;

        // Both counters are shifted to one-based numbers. With the default _freeChestAfterLevel of
        // 9, FreeBoxesUnlock is recorded once CloudVariables.LevelReached is 8.
        int levelReached = CloudVariables.LevelReached;
        levelReached += 1;

        int lastLevelNumber = MapManager.LastPlayedLevel;
        lastLevelNumber += 1;

        // Only be relevant in the current Scene (Menu or Ingame)
        switch (_mode)
        {
            case TutorialManagerMode.Menu:

                // While the level selection reports a win, nothing else runs. The win is
                // remembered for the starter pack check on a later pass.
                if (LevelSelectionMenu.WonLastLevel)
                {
                    _wonLastLevel = true;
                    return;
                }

                // Becomes true when any step is started in this pass. The rating popup and offers
                // below run only when this stays false, so they never compete with a tutorial.
                var rateAppPending = false;
                // The unlock markers pass checkAgain false so SetDone does not start a nested
                // CheckTutorialProgress; the UI reveal further down reads them in this same pass.
                if (!IsDone(TutorialType.FreeBoxesUnlock) && levelReached >= _freeChestAfterLevel)
                {
                    SetDone(TutorialType.FreeBoxesUnlock, false);
                }

                if (!IsDone(TutorialType.DiamondChestUnlocked) && lastLevelNumber >= _unlockDiamondChestAfterLevel)
                {
                    SetDone(TutorialType.DiamondChestUnlocked, false);
                }

                if (!IsDone(TutorialType.SlotmachineUnlock) && levelReached >= _slotmachineIntroAfterLevel)
                {
                    SetDone(TutorialType.SlotmachineUnlock, false);
                }

                if (!IsDone(TutorialType.SecondAnimal) && lastLevelNumber == _secondAnimalTutorialAfterLevel)
                {
                    SetDone(TutorialType.SecondAnimal, false);
                }

                // Needs AnimalsUnlockStarted, which only BoxOpened sets, plus the level threshold.
                if (IsDone(TutorialType.AnimalsUnlockStarted) && levelReached >= _unlockAnimalsAfterLevel &&
                    !IsDone(TutorialType.AnimalsUnlockComplete) && !_animalUnlockStartedInternal)
                {
                    _animalUnlockStartedInternal = true;
                    DoAnimalsUnlockTutorial();
                    rateAppPending = true;
                }

                // Unlike BoxOpened, these two upgrade checks are separate ifs, so both chains can
                // be started in the same pass; both begin at _animalsButton.
                if (!IsDone(TutorialType.AnimalLevelup) && PlayerInventory.CanUpgradeAnimal &&
                    !PlayerInventory.HasUpgradedAnimals)
                {
                    DoAnimalsUpgradeTutorial();
                    rateAppPending = true;
                }

                if (!IsDone(TutorialType.PowerupLevelup) && PlayerInventory.CanUpgradePowerup &&
                    !PlayerInventory.HasUpgradedPowerups)
                {
                    DoPowerupUpgradeTutorial();
                    rateAppPending = true;
                }

                if (!IsDone(TutorialType.StaminaIntro) && lastLevelNumber == _secondAnimalTutorialAfterLevel)
                {
                    PopupManager.Instance.DoPopupWindow(LanguageManager.Instance.GetTextValue("Tutorial.StaminaIntro"),
                        null);
                    SetDone(TutorialType.StaminaIntro, false);
                    rateAppPending = true;
                }

                // Shown only when the player has no lives left and the free-lives time stored in
                // the cloud has passed.
                if (!IsDone(TutorialType.Lives) && levelReached >= _lifesTutorialInLevel && PlayerInventory.Lifes == 0 &&
                    DateTime.Now >= CloudVariables.FreeLifesAvailable)
                {
                    DoFreeLivesTutorial();
                    rateAppPending = true;
                }

                if (!IsDone(TutorialType.BoxesSlots) && levelReached >= _unlockBoxesAfterLevel &&
                    RewardBoxesInventory.Instance.RewardBoxes[0].IsUnlocked)
                {
                    DoBoxIntroTutorial();
                    rateAppPending = true;
                }

                // Requires levelReached between _unlockBoxesAfterLevel and 9, a first box that is
                // not empty, still locked and has a TotalOpenTime above 10, and no box selected
                // (SelectedBoxIndex below 0).
                if (!IsDone(TutorialType.LockedBoxUnlock) && levelReached >= _unlockBoxesAfterLevel && levelReached < 10 &&
                    !RewardBoxesInventory.Instance.RewardBoxes[0].IsEmptyBox &&
                    RewardBoxesInventory.Instance.SelectedBoxIndex < 0 &&
                    !RewardBoxesInventory.Instance.RewardBoxes[0].IsUnlocked &&
                    RewardBoxesInventory.Instance.RewardBoxes[0].TotalOpenTime > 10f)
                {
                    DoLockedBoxIntroTutorial();
                    rateAppPending = true;
                }

                // The login is attempted only when the player is not logged in. The flag is saved
                // either way, so the prompt is offered at most once.
                if (!IsDone(TutorialType.FBBenefits) && levelReached == _showBenefitsAfterLevel)
                {
                    if (!FB.IsLoggedIn)
                    {
                        FacebookHandler.Instance.Login(true);
                    }

                    SetDone(TutorialType.FBBenefits, false);
                    rateAppPending = true;
                }

                // The stored markers are applied to the UI on every full pass. The shop groups are
                // switched on at the threshold but never switched off here.
                _slotmachineButton.SetActive(IsDone(TutorialType.SlotmachineUnlock));
                _freeChestParent.SetActive(IsDone(TutorialType.FreeBoxesUnlock));
                _diamondChestParent.SetActive(IsDone(TutorialType.DiamondChestUnlocked));
                if (levelReached >= _enableShopBoxesAfterLevel)
                {
                    _shopBoxesGroup.interactable = true;
                    _starterPackGroup.interactable = true;
                }

                if (!rateAppPending)
                {
                    if (AppRatePopup.Instance.MayAppear)
                    {
                        // First check for rate app
                        AppRatePopup.Instance.Show();
                        rateAppPending = true;
                    }
                    else
                    {
                        Debug.Log("[TutorialManager]: Rating pop-up not appeared... (last question: " +
                                  CloudVariables.LastAppRatingQuestion + ", rating response: " +
                                  CloudManager.Instance.appRatingResponse + ")");
                        // No rating needed... check for new starter pack
                        if (CloudVariables.LevelReached > 0 && ShopBoxesEnabled && !firstStartOfferCheck)
                        {
                            ShopPackages.Packages offer = ShopPackages.Instance.GetRandomValidOffer();
                            if (offer != ShopPackages.Packages.None && ShopBoxesEnabled)
                            {
                                StarterPackPopup.Instance.Show(offer);
                            }
                        }
                    }

                    // Shows the starter pack after a win on every tenth level, unless it was
                    // already bought. For example, after winning level index 19, lastLevelNumber
                    // is 20. If the stored "spsl" value is 10, the popup shows and 20 is stored,
                    // so returning at 20 again does not repeat it.
                    if (_wonLastLevel && !ShopPackages.IsPackBoughtCloud(ShopPackages.Packages.starterPackage) &&
                        !ShopPackages.IsPackBoughtShop(ShopPackages.Packages.starterPackage) &&
                        lastLevelNumber % 10 == 0 && PlayerPrefs.GetInt("spsl", 0) < lastLevelNumber)
                    {
                        PlayerPrefs.SetInt("spsl", lastLevelNumber);
                        StarterPackPopup.Instance.Show(ShopPackages.Packages.starterPackage);
                    }
                }

                break;
            case TutorialManagerMode.Ingame:

                // Ingame checks use the current map level, again shifted by one, so value 1 is the
                // intro level.
                int currentLevelNumber = MapManager.Instance.Parameters.LevelNumber;
                currentLevelNumber += 1;

                ShowTapTutorial();

                // Show/hide parents on Intro level
                if (currentLevelNumber == 1)
                {
                    _coinsParent.SetActive(false);
                    _lifesParent.SetActive(false);
                }

                // The stored value is read before this call writes 1, so the popup depends on the
                // value saved before this pass, and every pass resets it to 1.
                if (PlayerPrefs.GetInt("swipeForward", 0) >= 15)
                {
                    PopupManager.Instance.DoPopupWindow(
                        LanguageManager.Instance.GetTextValue("Tutorial.Popup.SwipeMoveForward"));
                }

                PlayerPrefs.SetInt("swipeForward", 1);

                // Starts the tap reminder countdown at level start, as if the player had just
                // jumped.
                PlayerJumped();

                break;
        }

        // Reached only on full passes, after any starter pack check has used the win flag.
        _wonLastLevel = false;
    }

    public bool ShopBoxesEnabled
    {
        // Uses the same +1 shift; with the default of 6 this is true once LevelReached is 5.
        get { return CloudVariables.LevelReached + 1 >= _enableShopBoxesAfterLevel; }
    }

    public void ShowTapTutorial()
    {
        // Shows the tap hint only on _tapTutorialInLevel and only until it is done. The prefab
        // ends when the player leaves Player.StartingPosition, another hint takes over, or the
        // player dies. The intro popup makes the player jump when it closes.
        int currentLevelNumber = MapManager.Instance.Parameters.LevelNumber;
        currentLevelNumber += 1;

        if (!IsDone(TutorialType.Tap) && currentLevelNumber == _tapTutorialInLevel)
        {
            Debug.Log("-------------------------> Intro finished, show tap tutorial!");
            ActiveTutorial = TutorialType.Tap;
            Func<bool> doneFunction =
                () =>
                    Player.Instance.transform.position != Player.StartingPosition ||
                    ActiveTutorial != TutorialType.Tap || Player.Instance.IsDead;
            SpawnTutorialPrefab(_tapTutorialPrefab, doneFunction,
                () =>
                {
                    SetDone(TutorialType.Tap);
                    ActiveTutorial = TutorialType.None;
                });
            PopupManager.Instance.DoPopupWindow(LanguageManager.Instance.GetTextValue("Tutorial.Popup.Intro"), null,
                () => Player.Instance.DoJump());
        }
    }

    public bool IsHandActive()
    {
        // Checks only _hand; _handBottom is not considered.
        return _hand != null && _hand.gameObject.activeInHierarchy;
    }

    private void ShowHand(Selectable button, Action onFinishedAction = null, bool useSelectable = true,
        bool useBottomHand = false)
    {
        // After 0.1 s, touch input is limited to the target control, and the chosen hand is
        // parented to it with position and scale reset.
        Action finishedAction = onFinishedAction;
        this.DelayExec(0.1f, () => { CustomTouchInputModule.Instance.ForceOnlyInteractWithThisObject = button.gameObject; }, true);
        RectTransform hand = _hand;
        if (useBottomHand)
        {
            hand = _handBottom;
        }

        hand.transform.SetParent(button.transform);
        hand.transform.localPosition = Vector3.zero;
        hand.transform.localScale = Vector3.one;
        hand.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        hand.gameObject.SetActive(true);

        // With useSelectable false, no listener is added, so onFinishedAction never runs, and the
        // hand stays until another step or StartGameClicked hides it.
        if (!useSelectable)
        {
            return;
        }

        var asButton = button as Button;
        if (asButton != null)
        {
            var l = new UnityAction(() =>
            {
                HandButtonOnClick(finishedAction, asButton, null);
            });
            // If this control already has a listener, the new one is not added; the earlier
            // listener and its finish action stay in place.
            if (!_activeShowHandButtonCallbacks.ContainsKey(asButton))
            {
                _activeShowHandButtonCallbacks.Add(asButton, l);
                asButton.onClick.AddListener(l);
            }
        }

        var asToggle = button as Toggle;
        if (asToggle != null)
        {
            // Toggle listeners react only to a switch to on, so turning a toggle off does not
            // finish the step.
            var l = new UnityAction<bool>(o =>
            {
                if (o)
                {
                    HandButtonOnClick(finishedAction, null, asToggle);
                }
            });
            if (!_activeShowHandToggleCallbacks.ContainsKey(asToggle))
            {
                _activeShowHandToggleCallbacks.Add(asToggle, l);
                asToggle.onValueChanged.AddListener(l);
            }
        }
    }

    /// <summary>
    /// A mask-based variant of ShowHand that draws no hand. Dictionary.Add throws ArgumentException
    /// if the control already has a callback registered in either map.
    /// </summary>
    private void HighlightButton(GameObject mask, Selectable button, Action onFinishedAction = null,
        bool useSelectable = true)
    {
        mask.SetActive(true);
        Action finishedAction = onFinishedAction;
        this.DelayExec(0.1f, () => { CustomTouchInputModule.Instance.ForceOnlyInteractWithThisObject = button.gameObject; }, true);

        if (!useSelectable)
        {
            return;
        }

        var asButton = button as Button;
        if (asButton != null)
        {
            var l = new UnityAction(() =>
            {
                HighlightButtonOnClick(mask, finishedAction, asButton, null);
            });
            _activeShowHandButtonCallbacks.Add(asButton, l);
            asButton.onClick.AddListener(l);
        }

        var asToggle = button as Toggle;
        if (asToggle != null)
        {
            var l = new UnityAction<bool>(o =>
            {
                if (o)
                {
                    HighlightButtonOnClick(mask, finishedAction, null, asToggle);
                }
            });
            _activeShowHandToggleCallbacks.Add(asToggle, l);
            asToggle.onValueChanged.AddListener(l);
        }
    }

    /// <summary>
    /// Removes the listener before hiding the mask and running the finish action, so the action can
    /// register the same control again.
    /// </summary>
    private void HighlightButtonOnClick(GameObject mask, Action finishedAction, Button b = null, Toggle t = null)
    {
        if (b != null)
        {
            b.onClick.RemoveListener(_activeShowHandButtonCallbacks[b]);
            _activeShowHandButtonCallbacks.Remove(b);
        }

        if (t != null)
        {
            t.onValueChanged.RemoveListener(_activeShowHandToggleCallbacks[t]);
            _activeShowHandToggleCallbacks.Remove(t);
        }

        mask.SetActive(false);
        if (finishedAction != null)
            finishedAction();
    }

    private void HandButtonOnClick(Action finishedAction, Button b = null, Toggle t = null)
    {
        // Both hands are hidden and detached, whichever one the step used.
        _hand.gameObject.SetActive(false);
        _hand.SetParent(null);
        if (_handBottom != null)
        {
            _handBottom.gameObject.SetActive(false);
            _handBottom.SetParent(null);
        }

        // The listener is removed before finishedAction runs. This matters because ShowHand skips
        // registration for a control already in the map, so a chained step on the same control
        // would otherwise never get its listener.
        if (b != null)
        {
            b.onClick.RemoveListener(_activeShowHandButtonCallbacks[b]);
            _activeShowHandButtonCallbacks.Remove(b);
        }

        if (t != null && _activeShowHandToggleCallbacks.ContainsKey(t))
        {
            t.onValueChanged.RemoveListener(_activeShowHandToggleCallbacks[t]);
            _activeShowHandToggleCallbacks.Remove(t);
        }

        if (finishedAction != null)
            finishedAction();
    }

    private void SpawnTutorialPrefab(GameObject spawnPrefab, Func<bool> doneFunction, Action finishedAction = null)
    {
        // The prefab is placed at the world origin. DelayUntil polls doneFunction, then destroys
        // the clone and runs the finish action.
        GameObject clone = Instantiate(spawnPrefab, Vector3.zero, Quaternion.identity);
        this.DelayUntil(doneFunction, () =>
        {
            Destroy(clone);
            if (finishedAction != null)
                finishedAction();
        });
    }

    public void ShowOpenFreeBoxTutorial()
    {
        // Points at the free chest button until the popup closes; the hand is hidden but not
        // detached, and FreeBoxPointer is saved then.
        if (!IsDone(TutorialType.FreeBoxPointer))
        {
            RectTransform hand = _hand;
            hand.transform.SetParent(_freeChestUnlockButton.transform);
            hand.transform.localPosition = Vector3.zero;
            hand.transform.localScale = Vector3.one;
            hand.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            hand.gameObject.SetActive(true);
            PlayAnywayPopup.Instance.Show(
                LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.FreeBoxAvailable"), null,
                String.Empty, false, () =>
                {
                    hand.gameObject.SetActive(false);
                    SetDone(TutorialType.FreeBoxPointer);
                });
        }
    }

    public void ShowOpenPowerupBoxTutorial()
    {
        // Works like the free box pointer, but uses the powerup chest button and the
        // PowerupBoxPointer flag.
        if (!IsDone(TutorialType.PowerupBoxPointer))
        {
            RectTransform hand = _hand;
            hand.transform.SetParent(_powerupChestUnlockButton.transform);
            hand.transform.localPosition = Vector3.zero;
            hand.transform.localScale = Vector3.one;
            hand.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            hand.gameObject.SetActive(true);
            PlayAnywayPopup.Instance.Show(
                LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.PowerupBoxAvailable"), null,
                String.Empty, false, () =>
                {
                    hand.gameObject.SetActive(false);
                    SetDone(TutorialType.PowerupBoxPointer);
                });
        }
    }

    private bool NeedsPowerupTutorial(out PowerupType powerupType)
    {
        // SlowMotion is only the out value placeholder when false is returned. The debug force
        // flag skips every check.
        powerupType = PowerupType.SlowMotion;
        if (_forcePowerupTutorial)
        {
            powerupType = _debugTutorialPowerup;
            return true;
        }

        // No tutorials without stamina?
        if (PlayerInventory.GetAnimalInfo(PlayerInventory.SelectedAnimalType).Stamina <= 0)
            return false;

        List<PowerupType> unlockedPowerups = PlayerInventory.UnlockedPowerupTypes();
        if (unlockedPowerups.Count == 0)
        {
            return false;
        }

        List<PowerupType> powerupsWithoutTutorial = new List<PowerupType>();
        foreach (PowerupType powerup in unlockedPowerups)
        {
            if (!Instance.IsPowerupTutorialDone(powerup))
            {
                powerupsWithoutTutorial.Add(powerup);
            }
        }

        if (powerupsWithoutTutorial.Count == 0)
        {
            return false;
        }

        // Picks at random among unlocked powerups without a shown tutorial. For example, if Shield
        // and Dash are unlocked and Shield was shown, Dash is returned.
        powerupType = powerupsWithoutTutorial.GetRandom();
        return true;
    }

    public void SetDone(TutorialType tutorialType, bool checkAgain = true)
    {
        // Calls made before Load are replayed once _loaded turns true, so they are not lost or
        // overwritten by Load.
        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, () => SetDone(tutorialType, checkAgain));
            return;
        }

        // A type that is already present causes no save and no re-check, which ends chains of
        // CheckTutorialProgress and SetDone calls.
        if (!_settings.TutorialsDone.Contains(tutorialType))
        {
            _settings.TutorialsDone.Add(tutorialType);
            Save();

            if (checkAgain)
            {
                CheckTutorialProgress();
            }
        }
    }

    public bool IsDone(TutorialType tutorialType)
    {
        // Before Load this reads the default empty settings, so every type reports false.
        return _settings.TutorialsDone.Contains(tutorialType);
    }

    private void Load()
    {
        // An empty cloud string leaves the current in-memory settings unchanged; the null check
        // below covers a decode that yields no object.
        if (!String.IsNullOrEmpty(CloudVariables.TutorialsDone))
        {
            _settings = JsonUtility.FromJson<TutorialSettings>(
                CloudOnce.Internal.Utils.CloudOnceUtils.FromBase64StringToString(CloudVariables.TutorialsDone));
        }

        if (_settings == null)
        {
            _settings = new TutorialSettings();
        }

        _loaded = true;
    }

    private void Save()
    {
        // Nothing is written before Load, while LevelReached is negative, or while TutorialsDone
        // is empty. In that last case, powerup tutorial changes alone are not stored.
        if (!_loaded || CloudVariables.LevelReached < 0 || _settings.TutorialsDone.Count == 0)
        {
            return;
        }

        // Encodes the same way Load decodes it, bumps AccountValue and asks CloudManager to save.
        CloudVariables.TutorialsDone =
            CloudOnce.Internal.Utils.CloudOnceUtils.ToBase64String(JsonUtility.ToJson(_settings));
        CloudVariables.AccountValue++;
        CloudManager.Instance.Save();
    }

    private bool IsMenu()
    {
        // Referenced by name in the Inspect attributes to show or hide the mode-specific fields.
        return _mode == TutorialManagerMode.Menu;
    }

    public bool IsPowerupTutorialDone(PowerupType powerup)
    {
        return _settings.PowerupTutorialsShown.Contains(powerup);
    }

    public void SetPowerupTutorialDone(PowerupType powerup)
    {
        // The pause button is re-enabled at once, even when the save itself has to wait for Load.
        if (_pauseButton != null)
        {
            _pauseButton.SetActive(true);
        }

        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, () => SetPowerupTutorialDone(powerup));
            return;
        }

        if (!_settings.PowerupTutorialsShown.Contains(powerup))
        {
            _settings.PowerupTutorialsShown.Add(powerup);
            Save();
        }
    }

    public PowerupType? CheckPowerupTutorial()
    {
        // The chosen powerup, or null, is kept for GetPowerupTutorialSectionAndActivate and
        // ShowTapReminder.
        PowerupType type;
        if (NeedsPowerupTutorial(out type))
        {
            _powerupTutorialActive = type;
            return type;
        }

        _powerupTutorialActive = null;
        return null;
    }

    public Section GetPowerupTutorialSectionAndActivate(int startSectionLength)
    {
        // The intro level always gets the blocker section and starts no powerup tutorial.
        if (MapManager.Instance.Parameters.LevelNumber == 0)
        {
            return _blockerTutorialSection;
        }

        if (!_powerupTutorialActive.HasValue)
        {
            return null;
        }

        // The tutorial coroutine is scheduled before the mapping lookup, so it still runs when no
        // section is configured and null is returned.
        this.DelayUntil(() => MapManager.Instance.LevelGenerationDone,
            () => { StartCoroutine(DoPowerupTutorial(_powerupTutorialActive.Value)); });
        if (!_powerupSectionMapping.ContainsKey(_powerupTutorialActive.Value))
        {
            Debug.LogError("Missing Powerup Tutorial Section setting for powerup " + _powerupTutorialActive.Value);
            return null;
        }

        return _powerupSectionMapping[_powerupTutorialActive.Value];
    }

    private IEnumerator DoPowerupTutorial(PowerupType powerup)
    {
        // Swipes are ignored while the popup is set up. Horde Call and Shield first allow one
        // second of play with input blocked, then freeze time until the popup closes.
        // WaitForSeconds uses scaled time, so the freeze must come after the wait.
        Player.Instance.IgnoreSwipe = true;
        if (powerup == PowerupType.HordeCall || powerup == PowerupType.Shield)
        {
            // No popup here first to give the player only a few seconds
            Player.Instance.BlockInput = true;
            yield return new WaitForSeconds(1);
            Player.Instance.BlockInput = false;
            Time.timeScale = 0f;
            PopupManager.Instance.DoPowerupTutorialPopup(powerup, () =>
            {
                Player.Instance.DoJump();
                Time.timeScale = 1f;
            });
        }
        else
        {
            PopupManager.Instance.DoPowerupTutorialPopup(powerup, () => Player.Instance.DoJump());
        }

        Player.Instance.IgnoreSwipe = false;
        // The powerup is marked shown when the popup opens, not when it closes.
        SetPowerupTutorialDone(powerup);
        yield return null;
    }

    public void DoFreeLivesTutorial()
    {
        // Show hand
        RectTransform hand = _hand;
        hand.transform.SetParent(_freeLifesButton.transform);
        hand.transform.localPosition = Vector3.zero;
        hand.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        hand.gameObject.SetActive(true);

        PopupManager.Instance.DoPopupWindow(
            LanguageManager.Instance.GetTextValue("Menu.Popup.FreeLives"),
            null,
            () =>
            {
                _hand.gameObject.SetActive(false);
                _hand.SetParent(null);
                SetDone(TutorialType.Lives);
            });
    }

    public void DoBoxIntroTutorial()
    {
        PopupManager.Instance.DoPopupWindow(
            LanguageManager.Instance.GetTextValue("Tutorial.BoxIntro"),
            null,
            () =>
            {
                // The hand appears on the left box after the intro popup closes, and BoxesSlots is
                // saved when that box is tapped.
                ShowHand(_leftBox, () => { SetDone(TutorialType.BoxesSlots); });
            });
    }

    public void DoLockedBoxIntroTutorial()
    {
        PopupManager.Instance.DoPopupWindow(
            LanguageManager.Instance.GetTextValue("Tutorial.LockedBoxIntro"),
            null,
            () =>
            {
                // Show hand
                ShowHand(_leftBox, () => { ShowHand(_startUnlockButton, () => { SetDone(TutorialType.LockedBoxUnlock); }); });
            });
    }

    public static IEnumerator DoZooEscapeTutorial()
    {
        // Swipe is marked done during the intro level, so PlayerInfrontOfBlocker shows no hint
        // there.
        yield return new WaitForSeconds(1f);
        if (!Instance.IsDone(TutorialType.Swipe))
        {
            Instance.SetDone(TutorialType.Swipe);
        }

        // Waits until the player is within 4.9 of the level end.
        while (Player.Instance.LogicalPositionFloat < MapManager.Instance.LevelLength - 4.9f)
        {
            yield return null;
        }

        // Setting IsDead ends any hint prefab, since every done-predicate checks it. The gate
        // closes and a Dash powerup spawns at the player's rounded x, three rows before the end.
        // The closing popup revives the player and jumps.
        Player.Instance.IsDead = true;
        ZooGateMesh.Instance.CloseGate();
        PowerupManager.Instance.SpawnPowerup(new Point(Mathf.RoundToInt(Player.Instance.transform.position.x),
                MapManager.Instance.LevelLength - 3), PowerupType.Dash);
        yield return new WaitForSeconds(0.5f);
        PopupManager.Instance.DoPopupWindow(LanguageManager.Instance.GetTextValue("Tutorial.ZooEscapePopup"), null,
            () =>
            {
                Player.Instance.IsDead = false;
                Player.Instance.DoJump();
            });
    }

    public void CheckNotificationPopupFreeBox()
    {
        if (!IsDone(TutorialType.NotificationRequest1))
        {
            // The request time is stored before SetDone, so the save that SetDone triggers
            // includes it. The later NotificationRequest2 check measures its 24-hour gap from this
            // time.
            _settings.NotificationRequestTime = DateTime.Now.ToBinary();
            GameSettings.Instance.AllowNotifications = true;
            // Delay first notification request till the next day
            SetDone(TutorialType.NotificationRequest1);
        }
    }

    private void DoShopUnlockTutorial()
    {
        ShowHand(
            _shopButton,
            () =>
            {
                // Adds ShopUnlock only for this re-check, so CheckTutorialProgress treats it as
                // done. Removing it before any save lets the final SetDone add and save it for
                // real.
                _settings.TutorialsDone.Add(TutorialType.ShopUnlock);
                CheckTutorialProgress();
                _settings.TutorialsDone.Remove(TutorialType.ShopUnlock);
                this.DelayExec(0.3f, () =>
                {
                    // Depends on the shop content hierarchy: the third child, then its second
                    // child, then that child's first child.
                    Transform lifeButton = _shopScrollView.content.GetChild(2).GetChild(1).GetChild(0);
                    UnityUtils.ForceScrollTo(_shopScrollView, lifeButton, -900);
                    this.DelayExec(0.0f, () =>
                    {
                        ShowHand(
                            lifeButton.GetComponentInChildren<Button>(),
                            () =>
                            {
                                SetDone(TutorialType.ShopUnlock);
                            });
                    });
                });
            });
    }

    public void OnBoxOpenReady()
    {
    }

    public void OnOpenShop()
    {
        // Deferred until Load. The intro popup opens after 0.1 s, but the flag is saved
        // immediately, which also triggers a re-check.
        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, OnOpenShop);
            return;
        }

        if (!IsDone(TutorialType.ShopFirstOpen))
        {
            this.DelayExec(0.1f, () => PopupManager.Instance.DoPopupWindow(
                LanguageManager.Instance.GetTextValue("Tutorial.ShopIntro"), null));
            SetDone(TutorialType.ShopFirstOpen);
        }
    }

    public void OnOpenCollection()
    {
        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, OnOpenCollection);
            return;
        }

        // Skipped while the animal unlock chain runs, and the flag is not set then, so a later
        // open still shows the intro.
        if (!IsDone(TutorialType.CollectionFirstOpen) && !_animalUnlockStartedInternal)
        {
            this.DelayExec(0.1f, () => PopupManager.Instance.DoPopupWindow(
                LanguageManager.Instance.GetTextValue("Tutorial.CollectionIntro"), null));
            SetDone(TutorialType.CollectionFirstOpen);
        }
    }

    public void OnOpenLeaderboard()
    {
        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, OnOpenLeaderboard);
            return;
        }

        if (!IsDone(TutorialType.LeaderboardFirstOpen))
        {
            this.DelayExec(0.1f, () => PopupManager.Instance.DoPopupWindow(
                LanguageManager.Instance.GetTextValue("Tutorial.LeaderboardIntro"), null));
            SetDone(TutorialType.LeaderboardFirstOpen);
        }
    }

    public void CheckNotificationPopupStartUnlockingBox(RewardBox box)
    {
        // Needs notifications to be off and a box TotalOpenTime above 1140.
        // NotificationRequestTime must also be at least 24 hours old; an unset time of 0 decodes
        // to DateTime.MinValue and passes this test.
        if (!IsDone(TutorialType.NotificationRequest2) && !GameSettings.Instance.AllowNotifications &&
            box.TotalOpenTime > 1140f)
        {
            if (DateTime.Now.Subtract(DateTime.FromBinary(_settings.NotificationRequestTime)).TotalHours >= 24)
            {
                GameSettings.Instance.AllowNotifications = true;
                SetDone(TutorialType.NotificationRequest2);
            }
        }
    }

    public void OnOpenSlotmachine()
    {
        // Follows the same deferral and first-open pattern as OnOpenShop, but with the slot
        // machine intro text and flag.
        if (!_loaded)
        {
            this.DelayUntil(() => _loaded, OnOpenSlotmachine);
            return;
        }

        if (!IsDone(TutorialType.SlotmachineFirstOpen))
        {
            this.DelayExec(0.1f, () => PopupManager.Instance.DoPopupWindow(
                LanguageManager.Instance.GetTextValue("Tutorial.SlotmachineIntro"), null));
            SetDone(TutorialType.SlotmachineFirstOpen);
        }
    }

    public void StartGameClicked()
    {
        // Hides and detaches only _hand; _handBottom is left as it is.
        if (_hand != null)
        {
            _hand.gameObject.SetActive(false);
            _hand.SetParent(null);
        }
    }
}
