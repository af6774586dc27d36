/*
 * Popup showing a powerup's sprite, localized name and description, level, card progress and a
 * level-up button. Show fills the fixed parts and calls UpdateInfo; the level-up button re-checks
 * the inventory, attempts the level-up and refreshes the display.
 */
using _WildCity.Data;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class PowerupInfoPopup : Singleton<PowerupInfoPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Image _powerupImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Text _descriptionText;
    [SerializeField] private Text _levelText;
    [SerializeField] private Text _cardsText;
    [SerializeField] private Image _cardsBar;
    [SerializeField] private Button _levelUpButton;
    [SerializeField] private Text _levelUpCostText;
    [SerializeField] private Button _closeButton;

    private PowerupType _powerup;

    protected override void Awake()
    {
        base.Awake();

        _levelUpButton.onClick.AddListener(LevelUpOnClick);
        _closeButton.onClick.AddListener(Hide);
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(PowerupType powerup, PlayerInventory.ItemLevelInfo info)
    {
        _powerup = powerup;
        _powerupImage.sprite = PowerupSettings.Instance.GetSprite(powerup);
        // Localization keys are built from the enum name, e.g. "Powerup.Name." followed by the
        // powerup's name.
        _nameText.text = LanguageManager.Instance.GetTextValue("Powerup.Name." + powerup);
        _descriptionText.text = LanguageManager.Instance.GetTextValue("Description.Powerups." + powerup + ".Xtend");
        UpdateInfo(info);

        _panel.SetActive(true);
        _bg.raycastTarget = true;
        var anim = _panel.GetComponentInChildren<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("show");
        }
    }

    public void Hide()
    {
        _panel.SetActive(false);
        _bg.raycastTarget = false;
    }

    public void LevelUpOnClick()
    {
        PlayerInventory.ItemLevelInfo info = PlayerInventory.GetPowerupInfo(_powerup);
        // The conditions that decide the button's visibility are checked again against fresh
        // inventory data before DoPowerupLevelUp is attempted.
        if (info.Level < 1 || !PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup))
        {
            return;
        }

        if (PlayerInventory.DoPowerupLevelUp(_powerup))
        {
            UpdateInfo(info);
        }
    }

    private void UpdateInfo(PlayerInventory.ItemLevelInfo info)
    {
        _levelText.text = LanguageManager.Instance.GetTextValue("Menu.Label.Level") + " " + info.Level;
        // At max level only the card count is shown and the bar is drawn full.
        if (info.IsMaxLevel)
        {
            _cardsText.text = info.Amount.ToString();
            _cardsBar.fillAmount = 1f;
        }
        else
        {
            // The cards needed for the next level are indexed by the current level: at level 2
            // with 7 cards and a requirement of 10, the text reads "7/10" and the bar fills to
            // 0.7; 15 cards clamp the bar to 1.
            int required = PlayerInventory.LevelUpCardsRequiredPowerups[info.Level];
            _cardsText.text = info.Amount + "/" + required;
            _cardsBar.fillAmount = Mathf.Clamp01((float)info.Amount / required);
        }

        bool canLevelUp = info.Level >= 1 && PlayerInventory.CheckPowerupLevelUpAmountOnly(_powerup);
        _levelUpButton.gameObject.SetActive(canLevelUp);
        if (canLevelUp)
        {
            // Costs are read at Level - 1, one below the card index, so level 1 reads cost entry
            // 0; canLevelUp guarantees Level is at least 1 here.
            _levelUpCostText.text = PlayerInventory.LevelUpCostsPowerups[info.Level - 1].ToStringWithThousandSeperator();
        }
    }
}
