/*
 * Starts a game level from the menu after a series of checks. An unopened tutorial box or a
 * sleeping animal blocks the start outright. Otherwise, unless suppressWarning is set, the
 * reminders are tested in a fixed priority order; at most one is shown, it is stamped in
 * PlayerPrefs under "pan_" plus its id, and the start is abandoned. CheckPopupAllowed lets each
 * reminder come back only after 10 minutes. When nothing stops the start, it sets the startup
 * parameters from the selected level, loads the game level and sends analytics events.
 */
using System;
using System.Linq;
using GameAnalyticsSDK;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using _WildCity;
using _WildCity.Map;
using _WildCity.Menu;
using _WildCity.PowerUp;
using _WildCity.Rewards;
using Google2u;
using System.Globalization;
using _WildCity.UI;

public class StartGameButton : Singleton<StartGameButton>
{
    [SerializeField] private GameObject _mainMenuTab;
    [SerializeField] private GameObject _MenuNavigation;
    [SerializeField] private SlotMachine _slotMachine;
    [SerializeField] private GameObject _playAnywayPopup;
    [SerializeField] private Text _playAnywayReasonText;

    protected override void Awake()
    {
        base.Awake();

        // The Button must sit on the same object, and its clicks always go through the warnings.
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    public void OnButtonClick()
    {
        StartGame();
    }

    public void StartGame(bool suppressWarning = false)
    {
        // The reward popup is hidden first, whatever the outcome.
        RewardBoxPopup.Instance.Hide();

        // Any non-empty tutorial box blocks the start, even with suppressWarning.
        if (RewardBoxesInventory.Instance.RewardBoxes.Any((b) =>
            !b.IsEmptyBox && b.BoxType == GSBoxConfig.rowIds.Tutorial))
        {
            NotificationsManager.Instance.Show("Menu.Popup.RemainingTutorialBox");
            return;
        }

        // A running stamina cooldown also blocks the start, even with suppressWarning; the
        // sleeping popup opens only if it isn't already shown.
        if (PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime > DateTime.Now)
        {
            if (!AnimalSleepingPopup.Instance.IsShown())
            {
                AnimalSleepingPopup.Instance.Show();
            }
            return;
        }

        // The first matching reminder wins, so the order of these blocks sets their priority.
        if (!suppressWarning)
        {
            if (PlayerInventory.CanUpgradeAnimal && CheckPopupAllowed(2))
            {
                // The stamp is written before the popup opens, so this reminder stays quiet for 10
                // minutes however the player answers.
                PlayerPrefs.SetString("pan_2", DateTime.Now.ToString("o"));
                
                PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.UpgradeAnimalPossible"),
                    () =>
                    {
                        MainMenuController.Instance.GoToTab(MainMenuController.MENU_TAB_COLLECTION, false);

                        // The collection scroll runs 0.1 seconds after the tab switch.
                        this.DelayExec(0.1f, () => CollectionScroller.Instance.ScrollToAnimals());
                    }, LanguageManager.Instance.GetTextValue("Menu.Button.Navi.Animals"));
                return;
            }

            if (PlayerInventory.CanUpgradePowerup && CheckPopupAllowed(3))
            {
                PlayerPrefs.SetString("pan_3", DateTime.Now.ToString("o"));
                PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.UpgradePowerupPossible"),
                    () =>
                    {
                        MainMenuController.Instance.GoToTab(MainMenuController.MENU_TAB_COLLECTION, false);

                        this.DelayExec(0.1f, () => CollectionScroller.Instance.ScrollToPowerups());
                    }, LanguageManager.Instance.GetTextValue("Menu.Button.Navi.Animals"));
                return;
            }

            if (PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime > DateTime.Now && RewardBoxesInventory.Instance.IsFull && CheckPopupAllowed(9))
            {
                PlayerPrefs.SetString("pan_9", DateTime.Now.ToString("o"));
                PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.ConsiderPause"), null,
                    String.Empty, true);
                return;
            }

            // All box slots are full.
            if (RewardBoxesInventory.Instance.IsFull && CheckPopupAllowed(0))
            {
                PlayerPrefs.SetString("pan_0", DateTime.Now.ToString("o"));
                PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.NoMoreSlots"), null,
                    String.Empty, true);
                return;
            }

            // Boxes are held but none is unlocking.
            if (!RewardBoxesInventory.Instance.IsEmpty && !RewardBoxesInventory.Instance.IsUnlockInProgress && CheckPopupAllowed(1))
            {
                PlayerPrefs.SetString("pan_1", DateTime.Now.ToString("o"));
                PlayAnywayPopup.Instance.Show(
                    LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.NoUnlockInProgress"), null,
                    String.Empty);
                return;
            }

            if (RewardBoxesInventory.Instance.RewardBoxes.Any((b) => b.IsUnlocked) && CheckPopupAllowed(5))
            {
                PlayerPrefs.SetString("pan_5", DateTime.Now.ToString("o"));
                PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.OpenBoxPossible"), null,
                    String.Empty);
                return;
            }

            // Checked for null first, since this instance may not exist.
            if (PowerupBoxUI.Instance != null && PowerupBoxUI.Instance.PowerupBoxAvaiable && CheckPopupAllowed(6))
            {
                PlayerPrefs.SetString("pan_6", DateTime.Now.ToString("o"));
                // Until its pointer tutorial is done, the tutorial is shown instead of the popup;
                // either way the start stops and the stamp is set.
                if (!TutorialManager.Instance.IsDone(TutorialManager.TutorialType.PowerupBoxPointer))
                {
                    TutorialManager.Instance.ShowOpenPowerupBoxTutorial();
                }
                else
                {
                    PlayAnywayPopup.Instance.Show(
                        LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.PowerupBoxAvailable"), null,
                        String.Empty);
                }

                return;
            }

            if (FreeBoxUI.Instance != null && FreeBoxUI.Instance.FreeBoxAvailable && CheckPopupAllowed(7))
            {
                PlayerPrefs.SetString("pan_7", DateTime.Now.ToString("o"));
                if (!TutorialManager.Instance.IsDone(TutorialManager.TutorialType.FreeBoxPointer))
                {
                    TutorialManager.Instance.ShowOpenFreeBoxTutorial();
                }
                else
                {
                    PlayAnywayPopup.Instance.Show(LanguageManager.Instance.GetTextValue("Menu.Popup.PlayAnyway.FreeBoxAvailable"),
                        null,
                        String.Empty);
                }

                return;
            }
        }

        // Only the level number is overridden, taken from the level selection.
        MapManager.StartupParameters = new _WildCity.Procedual.ProcedualLevelParametersOverride { LevelNumber = LevelSelectionMenu.LevelNumber };
        MapManager.LoadGameLevel(true);

        GameAnalytics.NewDesignEvent("startlevel:" + PlayerInventory.SelectedAnimalType, 1);

        TrackingHandler.TrackEvent("animal", "used", PlayerInventory.SelectedAnimalType.ToString());
    }

    /// <summary>
    /// Returns true when this id was never stamped or its stamp is more than 10 minutes old. The
    /// stamp is a round-trip "o" string, parsed with RoundtripKind so it compares against
    /// DateTime.Now. For example, a stamp at 12:00 blocks at 12:05 (5 minutes) and allows at 12:11.
    /// </summary>
    private static bool CheckPopupAllowed(int id)
    {
        return !PlayerPrefs.HasKey("pan_" + id) 
               || (DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("pan_" + id), null, DateTimeStyles.RoundtripKind)).TotalMinutes > 10;
    }
}
