using _WildCity.Data;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class AnimalInfoPopup : Singleton<AnimalInfoPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Image _animalImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Text _infoText;
    [SerializeField] private Text _levelText;
    [SerializeField] private Text _cardsText;
    [SerializeField] private Image _cardsBar;
    [SerializeField] private Button _levelUpButton;
    [SerializeField] private Text _levelUpCostText;
    [SerializeField] private Button _runButton;
    [SerializeField] private Button _closeButton;

    private AnimalType _animal;

    protected override void Awake()
    {
        base.Awake();

        _levelUpButton.onClick.AddListener(LevelUpOnClick);
        _runButton.onClick.AddListener(RunOnClick);
        _closeButton.onClick.AddListener(Hide);
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(AnimalType animal)
    {
        _animal = animal;
        _animalImage.sprite = AnimalPrefabSettings.Instance.GetMenuSprite(animal);
        _nameText.text = LanguageManager.Instance.GetTextValue("Animal.Name." + animal);
        _infoText.text = LanguageManager.Instance.GetTextValue("Animal.Info." + animal);
        UpdateInfo();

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
        PlayerInventory.AnimalLevelInfo info = PlayerInventory.GetAnimalInfo(_animal);
        if (info.Level < 1 || !PlayerInventory.CheckAnimalLevelUpAmountOnly(_animal))
        {
            return;
        }

        if (PlayerInventory.DoAnimalLevelUp(_animal))
        {
            UpdateInfo();
        }
    }

    private void RunOnClick()
    {
        if (!PlayerInventory.HasAnimal(_animal))
        {
            return;
        }

        PlayerInventory.SelectedAnimalType = _animal;
        Hide();
        Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_RUN);
    }

    private void UpdateInfo()
    {
        PlayerInventory.AnimalLevelInfo info = PlayerInventory.GetAnimalInfo(_animal);
        bool owned = info.Level >= 1;

        _levelText.text = LanguageManager.Instance.GetTextValue("Menu.Label.Level") + " " + info.Level;
        if (info.IsMaxLevel)
        {
            _cardsText.text = info.Amount.ToString();
            _cardsBar.fillAmount = 1f;
        }
        else
        {
            int required = PlayerInventory.LevelUpCardsRequiredAnimals[info.Level];
            _cardsText.text = info.Amount + "/" + required;
            _cardsBar.fillAmount = Mathf.Clamp01((float)info.Amount / required);
        }

        bool canLevelUp = owned && PlayerInventory.CheckAnimalLevelUpAmountOnly(_animal);
        _levelUpButton.gameObject.SetActive(canLevelUp);
        if (canLevelUp)
        {
            _levelUpCostText.text = PlayerInventory.LevelUpCostsAnimals[info.Level - 1].ToStringWithThousandSeperator();
        }
        _runButton.interactable = owned;
    }
}
