/*
 * Shows one powerup as a card: its sprite, either a level with progress toward the next level or,
 * if the powerup is not yet owned, the level it unlocks at. ShowInfo fills the card and sets
 * _init, and only after that do OnEnable and the PlayerInventory level-up event refresh the
 * upgrade-available markers. Those two paths compare the event's type against the stored _powerup
 * and ask PlayerInventory again, so the markers follow card counts that change while the card
 * exists. Clicking the card's Button opens PowerupInfoPopup with the powerup and info last passed
 * to ShowInfo.
 */
using System.Collections.Generic;
using _WildCity.Data;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PowerupInfoDisplay : MonoBehaviour {
    /// <summary>
    /// True when PlayerInventory reports enough cards to level up _powerup; the same check drives
    /// the upgrade-available markers below.
    /// </summary>
    public bool LevelUpAvailable { get { return PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup); } }

    [SerializeField] private Text _levelText;
    [SerializeField] private Text _levelUpCardAmount;
    [SerializeField] private Image _levelUpBar;
    [SerializeField] private Image _powerupImage;
    [SerializeField] private GameObject[] _upgradeAvailable;
    [SerializeField] private GameObject _newIndicator;

    [SerializeField] private Text _unlockText;
    [SerializeField] private Text _unlocksAtText;
    [SerializeField] private GameObject _lockedBackground;
    [SerializeField] private GameObject _levelReachedHighlight;
    [SerializeField] private GameObject _levelReachedHighlight2;

    [SerializeField]
    private GameObject _upgradeArrowYellow;

    [SerializeField] private GameObject _upgradeBarContainer;
    [SerializeField]
    private Text _maxLevelText;

    private PlayerInventory.ItemLevelInfo _powerupInfo;
    private PowerupType _powerup;
    private bool _init;

    /// <summary>
    /// Shared across all cards: each card adds itself in OnEnable and removes itself in OnDisable.
    /// </summary>
    private static List<PowerupInfoDisplay> _instances = new List<PowerupInfoDisplay>();

    private void Awake() {
        var button = GetComponent<Button>();
        if (button != null) {
            button.onClick.AddListener(() => { InfoOnClick(); });
        }

        // This subscription is removed in OnDestroy, not OnDisable, so cards that are disabled but
        // not destroyed still get level-up events.
        PlayerInventory.PowerupLevelUp += PlayerInventoryOnPowerupLevelUp;
    }

    private void PlayerInventoryOnPowerupLevelUp(PowerupType powerupType, int level) {
        // Every card receives every level-up event, so only the card showing that powerup updates
        // its markers.
        if (powerupType == _powerup) {
            for (int i = 0; i < _upgradeAvailable.Length; i++) {
                _upgradeAvailable[i].SetActive(PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup));
            }
        }
    }

    public void OnDestroy() {
        PlayerInventory.PowerupLevelUp -= PlayerInventoryOnPowerupLevelUp;
    }

    public void OnEnable() {
        _instances.Add(this);

        // Skipped before the first ShowInfo, when _powerup still holds its default value.
        if (_init) {
            for (int i = 0; i < _upgradeAvailable.Length; i++) {
                _upgradeAvailable[i].SetActive(PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup));
            }
        }
    }

    public void OnDisable() {
        _instances.Remove(this);
    }

    private void InfoOnClick() {
        PowerupInfoPopup.Instance.Show(_powerup, _powerupInfo);
    }

    public void ShowInfo(PowerupType type, PlayerInventory.ItemLevelInfo info) {
        _powerup = type;
        _powerupInfo = info;
        _powerupImage.sprite = PowerupSettings.Instance.GetSprite(_powerup);

        // A level of 0 or less is treated as not owned and goes to the locked layout in the else
        // branch.
        if (info.Level > 0) {
            _levelText.text = LanguageManager.Instance.GetTextValue("Menu.Label.Level") + " " + _powerupInfo.Level;

            for (int i = 0; i < _upgradeAvailable.Length; i++) {
                _upgradeAvailable[i].SetActive(false);
            }

            if (_powerupInfo.Level < PlayerInventory.PowerupsMaxLevel) {
                _upgradeBarContainer.gameObject.SetActive(true);
                _maxLevelText.gameObject.SetActive(false);
                // The card cost is indexed by the current level, so for a level 2 powerup this
                // reads entry 2, the cost of reaching level 3.
                int requiredLevelUpCards = PlayerInventory.LevelUpCardsRequiredPowerups[_powerupInfo.Level];
                _levelUpCardAmount.text = (_powerupInfo.Amount + "/" + requiredLevelUpCards);
                // Amount 7 with 5 required shows "7/5", and the clamp keeps the bar full at 1
                // instead of 1.4.
                _levelUpBar.fillAmount = Mathf.Clamp01((float) _powerupInfo.Amount/requiredLevelUpCards);

                var unlockAvailable = PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup);
                if (unlockAvailable) {
                    // The yellow arrow and the upgrade-available markers are shown as
                    // alternatives: the arrow when cards are short, the markers when a level-up is
                    // affordable.
                    _upgradeArrowYellow.gameObject.SetActive(false);
                    for (int i = 0; i < _upgradeAvailable.Length; i++) {
                        _upgradeAvailable[i].SetActive(true);
                    }
                } else {
                    _upgradeArrowYellow.gameObject.SetActive(true);
                }
            } else {
                _upgradeBarContainer.gameObject.SetActive(false);
                _maxLevelText.gameObject.SetActive(true);
            }

            _newIndicator.SetActive(_powerupInfo.New);
            if (_powerupInfo.New) {
                _powerupInfo.New = false;
                PlayerInventory.Save();
            }
        } else {
            // The config row is looked up by the enum's name. The stored threshold is shown plus
            // one, so a threshold of 4 displays "5".
            int level = Google2u.GSPowerupConfig.Instance.GetRow(_powerup.ToString())._MinLevelReached;
            _unlockText.text = (level + 1).ToString();
            // With a threshold of 4, a LevelReached of 4 or more hides the locked background and
            // turns on both highlights.
            if (CloudOnce.CloudVariables.LevelReached >= level) {
                _lockedBackground.SetActive(false);
                _unlocksAtText.gameObject.SetActive(false);
                _levelReachedHighlight.gameObject.SetActive(true);
                _levelReachedHighlight2.gameObject.SetActive(true);
            } else {
                _levelReachedHighlight.gameObject.SetActive(false);
                _levelReachedHighlight2.gameObject.SetActive(false);
                _unlocksAtText.gameObject.SetActive(true);
                _lockedBackground.SetActive(true);
            }
        }
        _init = true;
    }
}
